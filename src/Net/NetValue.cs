/*
 * Keeps a network value either as raw source text or as decoded state held by a subclass, which
 * overrides OnDecode to read that state and OnEncode to write it. Decode parses the stored text
 * once and then clears it. Encode builds the text and caches it, returning the cached text until
 * Source is set back to null.
 */
using System;
using System.Linq;

namespace Platform.Net
{
  public abstract class NetValue
	{
    public const string NoValue="\0";
    private string _Source;

		/// <summary>
		/// Returns true only when every character is a letter, a digit or one of
		/// NetStringReader.TOKEN; an empty string counts as a token.
		/// </summary>
		public static bool IsToken(string source)
		{
			for(int a=0;a<source.Length;a++)
			{
				if(!Char.IsLetterOrDigit(source[a]) && !NetStringReader.TOKEN.Contains(source[a]))
				{
					return false;
				}
			}
			return true;
		}
		//--------------------------------------------------------------------------
		protected NetValue()
		{
      Initialize();
		}
		//--------------------------------------------------------------------------
		protected NetValue(string source)
		{
			// A null source falls back to Initialize and leaves Source null, so Encode later
			// builds the text through OnEncode.
			if(source==null)
			{
				Initialize();
				return;
			}
			_Source=source;
		}
		//--------------------------------------------------------------------------
    protected NetValue(NetStringReader parser)
    {
      OnDecode(parser);
    }
		//--------------------------------------------------------------------------
    protected virtual void Initialize()
    {
    }
		//--------------------------------------------------------------------------
    protected string Source
    {
      get { return _Source;}
      set { _Source=value;}
		}
		//--------------------------------------------------------------------------
		protected virtual void OnDecode(NetStringReader reader)
		{
		}
		//--------------------------------------------------------------------------
		protected virtual void OnEncode(NetStringWriter writer)
		{
		}
		//--------------------------------------------------------------------------
		protected void Decode()
		{
		  if(_Source==null)
		  {
		    return;
		  }
      OnDecode(new NetStringReader(_Source));
		  // Without this, Decode would parse the same text again on each call.
		  _Source=null;
		}
		//--------------------------------------------------------------------------
		public virtual string Encode()
		{
      if(_Source==null)
      {
				NetStringWriter writer=new NetStringWriter();
        OnEncode(writer);
        _Source=writer.ToString();
      }
  		return _Source;
		}
		//--------------------------------------------------------------------------
		public override string ToString()
		{
		  if(_Source!=null)
		  {
		    return _Source;
		  }
			NetStringWriter writer=new NetStringWriter();
			OnEncode(writer);
			return writer.ToString();
		}
		//--------------------------------------------------------------------------
		public virtual bool IsMatch(NetValue value)
		{
      // Values of different concrete types never match, even when their text is equal.
      if(value.GetType()!=GetType())
      {
        return false;
      }
      return ToString()==value.ToString();
		}
		//--------------------------------------------------------------------------
	}
}
