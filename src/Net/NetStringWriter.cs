/*
 * Builds text in one StringBuilder: each Write method appends to it, and ToString returns
 * everything appended so far. NetValue hands a fresh writer to OnEncode and reads the result back
 * through ToString. The date methods convert to UTC and return the formatted text without
 * appending it, so a caller must pass that result to Write itself.
 */
using System;
using System.Globalization;
using System.Text;

namespace Platform.Net
{
	public class NetStringWriter
	{
        private StringBuilder _Target;
		//--------------------------------------------------------------------------
		public NetStringWriter()
		{
            _Target = new StringBuilder();
		}
		//--------------------------------------------------------------------------
		public void Write(string data)
		{
            _Target.Append(data);
		}
		//--------------------------------------------------------------------------
		public void Write(char data)
		{
            _Target.Append(data);
		}
        //--------------------------------------------------------------------------
		public void WriteFormat(string format,params object[] args)
		{
			_Target.AppendFormat(format,args);
		}
		//--------------------------------------------------------------------------
		public void WriteTokenOrQuotedString(string value)
		{
			// A null value appends nothing, not even empty quotes.
			if(value==null)
			{
				return;
			}
			// An empty string passes IsToken and so is appended as nothing.
			if(NetValue.IsToken(value))
			{
				_Target.Append(value);
				return;
            }
		    // Backslashes are doubled before quotes are escaped, so the backslash added for a
		    // quote is not doubled again; the value a"b is written as "a\"b".
		    _Target.AppendFormat("\"{0}\"",value.Replace("\\","\\\\").Replace("\"","\\\""));
        }
		//--------------------------------------------------------------------------
		public string WriteDateTimeHttp(DateTime value)
		{
			// InvariantCulture keeps the day and month names in English whatever the current
			// culture is.
			return value.ToUniversalTime().ToString("ddd, dd MMM yyyy HH:mm:ss 'GMT'",CultureInfo.InvariantCulture);
		}
		//--------------------------------------------------------------------------
		public string WriteDateTimeRfc822(DateTime value)
		{
			return value.ToUniversalTime().ToString("ddd, d MMM yy HH:mm:ss UT",CultureInfo.InvariantCulture);
		}
		//--------------------------------------------------------------------------
		public string WriteDateTimeRfc1123(DateTime value)
		{
			return value.ToUniversalTime().ToString("ddd, d MMM yyyy HH:mm:ss UT",CultureInfo.InvariantCulture);
		}
		//--------------------------------------------------------------------------
		public string WriteDateTimeRfc850(DateTime value)
		{
			return value.ToUniversalTime().ToString("dddd, dd-MMM-yy HH:mm:ss UTC",CultureInfo.InvariantCulture);
		}
		//--------------------------------------------------------------------------
		public string WriteDateTimeAscTime(DateTime value)
		{
			return value.ToUniversalTime().ToString("ddd MMM dd HH:mm:ss yyyy",CultureInfo.InvariantCulture);
		}
		//--------------------------------------------------------------------------
		public override string ToString()
		{
			return _Target.ToString();
        }
        //--------------------------------------------------------------------------
    }
}
