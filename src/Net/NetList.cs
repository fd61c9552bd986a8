/*
 * Handles text lists and name=value parameters. NetList<T> splits a source on one separator char
 * into items built by a subclass, and joins them back on encode. It also keeps whether a leading
 * or trailing separator was present. NetParameter reads one name with an optional '=' value, and
 * NetParameters<T> is a NetList of those with name lookups, flags and order-free matching. Public
 * members call the base Decode() before touching the private fields, so reads and edits both go
 * through that step.
 */
using Platform.Extensions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Platform.Net
{
	public abstract class NetList<T> : NetValue, IList<T>
	{
		/// <summary>
		/// These are set while decoding and kept on encode, but ForceSeperationType may override
		/// them based on Seperation.
		/// </summary>
		protected bool _HasPrefix;
		protected bool _HasSuffix;

		protected abstract char Seperator { get; }
		protected abstract NetListSeperationType Seperation { get; }
		/// <summary>
		/// Builds one item from the reader. In the reader-based decode it must consume that item's
		/// text, and returning null ends the list.
		/// </summary>
		protected abstract T CreateListItem(NetStringReader reader);

		protected List<T> _List = new List<T>();

		public NetList()
		{
		}

		protected NetList(NetStringReader reader)
			: base(reader)
		{
		}

		protected NetList(string source)
			: base(source)
		{
		}

		public bool HasPrefix
		{
			get
			{
				Decode();
				return _HasPrefix;
			}
			set
			{
				Decode();
				_HasPrefix = value;
			}
		}

		public bool HasSuffix
		{
			get
			{
				Decode();
				return _HasSuffix;
			}
			set
			{
				Decode();
				_HasSuffix = value;
			}
		}

		/// <summary>
		/// Applies the separation rule after decoding and before encoding. Prefixed keeps a leading
		/// separator only when there are items and never a trailing one, Seperated drops both, and
		/// any other type keeps the flags as they are.
		/// </summary>
		protected void ForceSeperationType()
		{
			if (Seperation == NetListSeperationType.Prefixed)
			{
				_HasPrefix = _List.Count > 0;
				_HasSuffix = false;
			}

			if (Seperation == NetListSeperationType.Seperated)
			{
				_HasPrefix = false;
				_HasSuffix = false;
			}
		}

		/// <summary>
		/// Items are joined with one separator between each pair, so with separator ',' and items a
		/// and b under Prefixed the output is ",a,b". A null item writes nothing but keeps its
		/// separators, so a, null, b gives "a,,b".
		/// </summary>
		protected override void OnEncode(NetStringWriter writer)
		{
			ForceSeperationType();

			if (_HasPrefix)
				writer.Write(Seperator);

			for (int i = 0; i < _List.Count; i++)
			{
				if (i > 0)
				{
					writer.Write(Seperator);
				}

				var item = _List[i];
				if (item != null)
					writer.Write(item.ToString());
			}

			if (_HasSuffix)
				writer.Write(Seperator);
		}

		/// <summary>
		/// Reads the rest of the input as one string and parses it with the string overload, not
		/// the reader overload.
		/// </summary>
		protected override void OnDecode(NetStringReader reader)
		{
			Decode(reader.ReadAll());
		}

		protected internal void Decode(NetStringReader reader)
		{
			// Clearing first makes a repeated decode replace the items instead of appending to
			// them.
			_List.Clear();

			// A leading separator is recorded as the prefix. Items are then read until the input
			// ends or CreateListItem returns null, and a separator after them is recorded as the
			// suffix.
			_HasPrefix = reader.Read(Seperator);

			while (!reader.EndOfString)
			{
				var item = CreateListItem(reader);
				if (item == null)
					break;

				_List.Add(item);
			}

			_HasSuffix = reader.Read(Seperator);

			ForceSeperationType();
		}

		protected void Decode(string source)
		{
			_List.Clear();

			_HasPrefix = source.Length > 0 && source[0] == Seperator;
			// The suffix needs a length above one, so a source that is a single separator counts
			// as prefix only.
			_HasSuffix = source.Length > 1 && source[source.Length - 1] == Seperator;

			// Trimming and dropping empty pieces makes repeated separators collapse, so ",a,,b,"
			// gives prefix, suffix and the two items a and b.
			foreach (var sourceItem in source
				.Trim(Seperator)
				.Split(Seperator)
				.Where(s => !string.IsNullOrEmpty(s)))
			{
				// Each piece gets its own reader, so CreateListItem sees only that item's text.
				_List.Add(CreateListItem(new NetStringReader(sourceItem)));
			}

			ForceSeperationType();
		}

		#region IList<T> Members

		public int IndexOf(T item)
		{
			Decode();
			return _List.IndexOf(item);
		}

		public void Insert(int index, T item)
		{
			Decode();
			_List.Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			Decode();
			_List.RemoveAt(index);
		}

		public T this[int index]
		{
			get
			{
				Decode();
				return _List[index];
			}
			set
			{
				Decode();
				_List[index] = value;
			}
		}

		#endregion

		#region ICollection<T> Members

		public void Add(T item)
		{
			Decode();
			_List.Add(item);
		}

		public void AddRange(IEnumerable<T> items)
		{
			Decode();
			_List.AddRange(items);
		}

		public void Clear()
		{
			Decode();
			_List.Clear();
		}

		public bool Contains(T item)
		{
			Decode();
			return _List.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			Decode();
			_List.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get
			{
				Decode();
				return _List.Count;
			}
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool Remove(T item)
		{
			Decode();
			return _List.Remove(item);
		}

		#endregion

		#region IEnumerable<T> Members

		public IEnumerator<T> GetEnumerator()
		{
			Decode();
			return _List.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			Decode();
			return _List.GetEnumerator();
		}

		#endregion
	}

	public class NetParameter
		: NetValue
	{
		string _Name;
		string _Value;

		protected NetParameter()
		{
		}

		protected NetParameter(string source)
			: base(source)
		{
		}

		protected NetParameter(NetStringReader reader)
			: base(reader)
		{
		}

		protected NetParameter(string name, string value)
		{
			_Name = name;
			_Value = value;
		}

		public string Name
		{
			get
			{
				Decode();
				return _Name;
			}
			set
			{
				Decode();
				_Name = value;
			}
		}

		public string Value
		{
			get
			{
				Decode();
				return _Value;
			}
			set
			{
				Decode();
				_Value = value;
			}
		}

		protected virtual string ReadName(NetStringReader reader)
		{
			return reader.ReadAllOrUntil('=');
		}

		protected virtual string ReadValue(NetStringReader reader)
		{
			return reader.ReadAll();
		}

		protected virtual void WriteName(NetStringWriter writer, string name)
		{
			writer.Write(name);
		}

		protected virtual void WriteValue(NetStringWriter writer, string value)
		{
			writer.Write(value);
		}

		/// <summary>
		/// Without '=' the value stays null, which encode writes back as the bare name.
		/// </summary>
		protected override void OnDecode(NetStringReader reader)
		{
			_Name = ReadName(reader);

			if (!reader.Read('='))
			{
				_Value = null;
				return;
			}

			_Value = ReadValue(reader);
		}

		/// <summary>
		/// A null name writes nothing at all, and a null value writes the name without '='.
		/// </summary>
		protected override void OnEncode(NetStringWriter writer)
		{
			if (_Name == null)
				return;

			WriteName(writer, _Name);

			if (_Value == null)
				return;

			writer.Write('=');
			WriteValue(writer, _Value);
		}

		public override bool IsMatch(NetValue value)
		{
			// Requires the same runtime type, so a subclass instance never matches a base
			// parameter.
			if (value.GetType() != GetType())
				return false;

			var np = value as NetParameter;

			if (!np.Name.IsEqualTo(this.Name, true))
				return false;

			if (!np.Value.IsEqualTo(this.Value, true))
				return false;

			return true;
		}
	}

	public abstract class NetParameters<T> : NetList<T>
		where T : NetParameter
	{
		protected abstract T CreateParameter(string name, string value);

		public NetParameters()
		{
		}

		protected NetParameters(NetStringReader reader)
			: base(reader)
		{
		}

		protected NetParameters(string source)
			: base(source)
		{
		}

		/// <summary>
		/// The getter returns null when no parameter matches, NoValue when one exists without a
		/// value, and otherwise its value. The setter removes the first match on null and stores a
		/// valueless parameter for NoValue. Any other value updates the first match or adds a new
		/// parameter.
		/// </summary>
		public string this[string name]
		{
			get
			{
				Decode();
				var parameter = this.FirstOrDefault(n => n.Name.IsEqualTo(name, true));
				if (parameter == null)
					return null;

				if (parameter.Value == null)
					return NoValue;

				return parameter.Value;
			}
			set
			{
				Decode();
				var parameter = this.FirstOrDefault(n => n.Name.IsEqualTo(name, true));

				if (value == null)
				{
					if (parameter != null)
						Remove(parameter);
					return;
				}

				if (value == NoValue)
					value = null;

				if (parameter != null)
				{
					parameter.Value = value;
					return;
				}

				Add(CreateParameter(name, value));
			}
		}

		/// <summary>
		/// Uses the same lookup, but an absent parameter and a valueless one both give the default.
		/// </summary>
		public string this[string name, string @default]
		{
			get
			{
				Decode();
				var parameter = this.FirstOrDefault(n => n.Name.IsEqualTo(name, true));
				if (parameter == null)
					return @default;

				return parameter.Value ?? @default;
			}
		}

		/// <summary>
		/// Lets a caller tell an absent parameter (default) apart from one present without a value
		/// (novalue).
		/// </summary>
		public string this[string name, string @default, string novalue]
		{
			get
			{
				Decode();
				var parameter = this.FirstOrDefault(n => n.Name.IsEqualTo(name, true));
				if (parameter == null)
					return @default;

				return parameter.Value ?? novalue;
			}
		}

		public T GetParameter(string name)
		{
			Decode();
			return this.FirstOrDefault(n => n.Name.IsEqualTo(name, true));
		}

		/// <summary>
		/// Unlike the indexer, a null value here keeps or adds the parameter with no value rather
		/// than removing it.
		/// </summary>
		public void SetParameter(string name, string value)
		{
			Decode();
			var parameter = this.FirstOrDefault(n => n.Name.IsEqualTo(name, true));
			if (parameter != null)
			{
				parameter.Value = value;
				return;
			}

			Add(CreateParameter(name, value));
		}

		public bool Contains(string name)
		{
			name = name.ToLower();
			return this.Any(s => s.Name.ToLower() == name);
		}

		/// <summary>
		/// The name is compared lower-cased, but the value must match exactly with ==.
		/// </summary>
		public bool Contains(string name, string value)
		{
			name = name.ToLower();
			return this.Any(s => s.Name.ToLower() == name && s.Value == value);
		}

		public bool GetFlag(string name)
		{
			return Contains(name);
		}

		/// <summary>
		/// Removes every matching parameter, not just the first, by searching again after each
		/// removal.
		/// </summary>
		public void Remove(string name)
		{
			name = name?.ToLower();
			T parameter = null;
			while ((parameter = this.FirstOrDefault(s => s.Name.ToLower() == name)) != null)
				Remove(parameter);
		}

		/// <summary>
		/// A flag is a parameter with a null value. Clearing it removes all parameters of that
		/// name.
		/// </summary>
		public void SetFlag(string name, bool value)
		{
			if (value)
				if (!Contains(name))
					Add(CreateParameter(name, null));
			if (!value)
				if (Contains(name))
					Remove(name);
		}

		/// <summary>
		/// Requires the same runtime type and count. Then each parameter here must match some
		/// parameter in the other list, so order does not matter.
		/// </summary>
		public override bool IsMatch(NetValue value)
		{
			if (value.GetType() != GetType())
				return false;

			var p2 = value as NetParameters<T>;
			if (this.Count != p2.Count)
				return false;

			foreach (var p1 in this)
			{
				if (!p2.Any(v => v.IsMatch(p1)))
					return false;
			}

			return true;
		}
	}
}
