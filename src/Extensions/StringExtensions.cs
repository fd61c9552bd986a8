using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Platform.Extensions;

public static class StringExtensions
{
	public static string UriDecode(this string source, bool isformencoded)
	{
		if (source == null) return null;
		var sb = new StringBuilder();
		var bytes = new List<byte>();
		for (var i = 0; i < source.Length; i++)
		{
			// Pending escaped bytes are decoded together as UTF-8 when a plain character arrives,
			// so a run like %C3%A9 becomes one character instead of two broken ones.
			if (source[i] != '%' && bytes.Count > 0)
			{
				sb.Append(Encoding.UTF8.GetString(bytes.ToArray()));
				bytes.Clear();
			}
			// '+' means space only in form encoding; otherwise it is kept literally.
			if (isformencoded && source[i] == '+')
				sb.Append(' ');
			else if (source[i] != '%')
				sb.Append(source[i]);
			else
			{
				// A '%' needs two more characters after it, so "a%4" throws.
				if (i + 2 >= source.Length)
					throw new Exception("Invalid Uri Format");

				var number = source.Substring(i + 1, 2).ToInt32(16, -1);

				if (number == -1)
					throw new Exception("Invalid Uri Format");

				bytes.Add((byte)number.Value);
				// Skip the two hex digits just consumed.
				i += 2;
			}
		}

		// Flush bytes from an escape run that ends the string.
		sb.Append(Encoding.UTF8.GetString(bytes.ToArray()));
		return sb.ToString();
	}

	public static string UriEncode(this string source, string plainset, bool useformencoding)
	{
		if (source == null) return null;

		var sb = new StringBuilder();
		for (var i = 0; i < source.Length; i++)
		{
			// With form encoding a space always becomes '+', even if the plain set lists it.
			if (useformencoding && source[i] == ' ')
				sb.Append('+');
			else if (plainset.IndexOf(source[i]) != -1)
				sb.Append(source[i]);
			else
			{
				// A surrogate pair is encoded as one code point, so U+1F600 becomes %F0%9F%98%80
				// and the low half is then skipped.
				var length = char.IsSurrogatePair(source, i) ? 2 : 1;
				foreach (var b in Encoding.UTF8.GetBytes(source.Substring(i, length)))
					sb.AppendFormat($"%{b:X2}");
				i += length - 1;
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// U+2028 and U+2029 are escaped because older JavaScript treats them as line breaks inside
	/// strings, and '/' after '&lt;' so the output never holds "&lt;/", which could close an HTML
	/// script block.
	/// </summary>
	static bool NeedEscape(this string src, int i)
	{
		var c = src[i];
		return c < 32 || c == '"' || c == '\\'
		                             // Broken lead surrogate
		                             || (c >= '\uD800' && c <= '\uDBFF' &&
		                                 (i == src.Length - 1 || src[i + 1] < '\uDC00' || src[i + 1] > '\uDFFF'))
		                             // Broken tail surrogate
		                             || (c >= '\uDC00' && c <= '\uDFFF' &&
		                                 (i == 0 || src[i - 1] < '\uD800' || src[i - 1] > '\uDBFF'))
		                             // To produce valid JavaScript
		                             || c is '\u2028' or '\u2029'
		                             || (c == '/' && i > 0 && src[i - 1] == '<');
	}

	public static string EncodeJsonString(this string src)
	{
		var sb = new StringBuilder();
		var start = 0;
		for (var i = 0; i < src.Length; i++)
		{
			if (!src.NeedEscape(i)) continue;
			// Copy the run of plain characters since the last escape in one append; start always
			// points at the first character not yet written.
			sb.Append(src, start, i - start);
			switch (src[i])
			{
				case '\b':
					sb.Append("\\b");
					break;
				case '\f':
					sb.Append("\\f");
					break;
				case '\n':
					sb.Append("\\n");
					break;
				case '\r':
					sb.Append("\\r");
					break;
				case '\t':
					sb.Append("\\t");
					break;
				case '"':
					sb.Append("\\\"");
					break;
				case '\\':
					sb.Append("\\\\");
					break;
				case '/':
					sb.Append("\\/");
					break;
				default:
					sb.Append("\\u").Append(((int)src[i]).ToString("x04"));
					break;
			}
			start = i + 1;
		}
		sb.Append(src, start, src.Length - start);
		return sb.ToString();
	}


	/// <summary>
	/// Replaces one for one, so the length never changes.
	/// </summary>
	public static string MakeValidFileName(this string source, char replacementChar = '_')
	{
		var invalidChars = new HashSet<char>(Path.GetInvalidFileNameChars());
		return new (source.Select(c => invalidChars.Contains(c) ? replacementChar : c).ToArray());
	}

	/// <summary>
	/// Directory separators are not in the invalid set, so the path structure is kept.
	/// </summary>
	public static string MakeValidFilePath(this string source, char replacementChar = '_')
	{
		var invalidChars = new HashSet<char>(Path.GetInvalidPathChars());
		return new (source.Select(c => invalidChars.Contains(c) ? replacementChar : c).ToArray());
	}

	/// <summary>
	/// Searches the string to find if the search is contained 
	/// </summary>
	public static bool Contains(this string text, string search, StringComparison comparison)
	{
		// An empty search returns false, unlike string.IndexOf, which finds an empty string at 0.
		if (text == null) return false;
		if (search == null) return false;
		if (string.IsNullOrEmpty(text)) return false;
		if (string.IsNullOrEmpty(search)) return false;
		return text.IndexOf(search, comparison) >= 0;
	}

	/// <summary>
	/// Compares the strings ignoring case
	/// </summary>
	public static bool IsEqualTo(this string source, string target) => source.IsEqualTo(target, StringComparison.CurrentCultureIgnoreCase);

	public static bool IsEqualTo(this string source, string target, bool ignoreCase)
	{
		if (ignoreCase)
			return source.IsEqualTo(target, StringComparison.CurrentCultureIgnoreCase);
		return source.IsEqualTo(target, StringComparison.CurrentCulture);
	}

	/// <summary>
	/// Two nulls are equal; null never equals a string, not even an empty one.
	/// </summary>
	public static bool IsEqualTo(this string source, string target, StringComparison comparison)
	{
		if (source == null && target == null)
			return true;
		if (source == null && target != null)
			return false;
		if (source != null && target == null)
			return false;
		return string.Compare(source, target, comparison) == 0;
	}

	public static bool IsEqualToAfterTrim(this string source, string target)
	{
		// Nulls stay null after trimming; string.Compare makes them equal to each other but not to
		// "", and case is ignored in the current culture.
		return string.Compare(source?.Trim(), target?.Trim(), StringComparison.CurrentCultureIgnoreCase) == 0;
	}

	public static bool IsContainedAfterTrim(this string source, IEnumerable<string> target)
	{
		// A null list gives false.
		return target?.Any(t => t.IsEqualToAfterTrim(source)) == true;
	}

	/// <summary>
	/// Compares only the length of the shorter string, so it is true when either is a prefix of the
	/// other: "abc" and "ab" match, and an empty string matches anything.
	/// </summary>
	public static bool StartEquals(this string source, string target, bool ignorecase)
	{
		var l = Math.Min(source.Length, target.Length);
		if (ignorecase)
		{
			for (var i = 0; i < l; i++)
			{
				if (char.ToUpper(source[i]) != char.ToUpper(target[i]))
					return false;
			}
		}
		else
		{
			for (var i = 0; i < l; i++)
			{
				if (source[i] != target[i])
					return false;
			}
		}
		return true;
	}

	public static IEnumerable<string> SplitLines(this string message, bool ignoreEmptyLines)
	{
		// Null gives no lines; whitespace-only lines count as empty.
		if (message == null) yield break;

		using var reader = new StringReader(message);
		while (true)
		{
			var s = reader.ReadLine();
			if (s == null)
				break;
			s = s.Replace("\r", "").Replace("\n", "");
			if (s.IsNullOrWhiteSpace() && ignoreEmptyLines)
				continue;
			yield return s;
		}
	}

	/// <summary>
	/// Outputs the lines in the string as blocks of text
	/// </summary>
	public static string BlockFormat(this string source, string prefix)
	{
		// Line endings are unified to "\n" first so "\r\n" doesn't give an extra line; every
		// output line, including an empty last one from a trailing break, ends in
		// Environment.NewLine.
		source = source.Replace("\r\n", "\n").Replace("\r", "\n");
		var builder = new StringBuilder();
		foreach (var s in source.Split('\n'))
		{
			builder.AppendLine(s.Trim('\r', '\n', '\t', ' ').Insert(0, prefix));
		}

		return builder.ToString();
	}

	/// <summary>
	/// formats the strings so that the first line has an additional prefix and all the others have a comaptible margin
	/// to make the
	/// </summary>
	public static IEnumerable<string> FormatList(this IEnumerable<string> source, string prefix, params object[] args)
	{
		// The margin width follows the formatted prefix: "{0}: " with "Err" gives "Err: " and then
		// five spaces on later lines. Source is enumerated twice, so it must be re-enumerable.
		prefix = string.Format( prefix, args );
		var margin = new string(' ', prefix.Length);
		var first = source.Take(1).Select( s =>prefix + s);
		var others = source.Skip(1).Select( s =>  margin + s);
		return first.Concat( others );
	}


	public static string ToString(this IEnumerable<string> source, string seperator)
	{
		// Null and empty entries are skipped so separators never double up.
		var strings = source.Where( s=>! string.IsNullOrEmpty(s) ).ToArray();
		return string.Join( seperator, strings );
	}


	public static KeyValuePair<string, string> SplitKeyAndValue(this string source, char seperator)
	{
		// Only the first separator splits; the key is trimmed but the value isn't, so "a = b" with
		// '=' gives ("a", " b"). With no separator the whole untrimmed source is the key.
		var i = source.IndexOf(seperator);
		if (i == -1)
			return new (source, "");
		return new (source.Substring(0, i).Trim(), source.Substring(i+1));
	}

	/// <summary>
	/// Matches the string pattern (containing ? and * operators) against the source string
	/// </summary>
	public static bool PatternMatch(this string source, string pattern, bool ignorecase)
	{
		if (source == null) return false;
		if (pattern == null) return false;
		if (ignorecase)
		{
			source = source.ToUpper();
			pattern = pattern.ToUpper();
		}
		// '*' matches any run, empty included, and '?' exactly one character. On a mismatch the
		// last star swallows one more character and matching resumes after it, so "abcd" matches
		// "a*d" and "abd" matches "a?d".
		var p = 0;
		var s = 0;
		// The last star and the source position it was tried at, to back up to when the rest doesn't match
		var star = -1;
		var mark = 0;
		while (s < source.Length)
		{
			// '\0' stands for the end of the pattern, which fails in the default branch unless a
			// star can absorb more.
			switch (p < pattern.Length ? pattern[p] : '\0')
			{
				case '*':
					star = p++;
					mark = s;
					continue;
				case '?':
					p++;
					break;
				default:
					if (p == pattern.Length || source[s] != pattern[p])
					{
						if (star == -1)
							return false;
						p = star + 1;
						s = ++mark;
						continue;
					}
					p++;
					break;
			}
			s++;
		}
		// Trailing stars match the empty rest of the source.
		while (p < pattern.Length && pattern[p] == '*')
			p++;
		return p == pattern.Length;
	}

	/// <summary>
	/// Splits a string once only into its constituents and returns this array for use
	/// </summary>
	public static string[] SplitOnce(this string source, params char[] seperators)
	{
		// Always returns two parts; "key" and "key=" both give an empty second part.
		var i = source.IndexOfAny(seperators);
		if (i == -1)
			return new[] { source, "" };
		return new[] { source.Substring(0, i), source.Substring(i + 1) };
	}

	/// <summary>
	/// Finds the next character in the string that doesn't match any in the string provided
	/// </summary>
	public static int IndexOfOther(this string source, string chars) => source.IndexOfOther(chars.ToCharArray());

	public static int IndexOfOther(this string source, char[] chars) => IndexOfOther(source, chars, 0);

	public static int IndexOfOther(this string source, string chars, int startIndex) => IndexOfOther(source, chars.ToCharArray(), startIndex);

	/// <summary>
	/// Filters the string to remove the characters specified
	/// </summary>
	public static string Filter(this string source, params char[] chars)
	{
		var sb = new StringBuilder();
		foreach (var ch in source)
		{
			if (Array.IndexOf(chars, ch) == -1)
				sb.Append(ch);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Returns source.Length, not -1, when every character from startIndex on is in the set,
	/// including when startIndex is past the end.
	/// </summary>
	public static int IndexOfOther(this string source, char[] chars, int startIndex)
	{
		for (var i = startIndex; i < source.Length; i++)
		{
			if (!chars.Contains(source[i]))
				return i;
		}
		return source.Length;
	}


	/// <summary>
	/// Removes  the string from the StringBuilder returned the search
	/// </summary>
	public static string TakePart(this StringBuilder source, string seperator)
	{
		// Removes the part and the separator from the builder: "a;b;c" with ";" returns "a" and
		// leaves "b;c". Without a separator it returns everything and empties the builder.
		var str = source.ToString();
		var i = str.IndexOf(seperator);
		if (i == -1)
		{
			source.Length = 0;
			return str;
		}
		source.Remove(0, i + seperator.Length);
		return str.Substring(0, i);
	}


	/// <summary>
	/// Returns true if the string is Empty or Null of only whitespace
	/// </summary>
	public static bool IsNullOrWhiteSpace(this string text)
	{
		if (string.IsNullOrEmpty(text))
			return true;
		foreach (var ch in text)
		{
			if (!char.IsWhiteSpace(ch))
			{
				return false;
			}
		}
		return true;
	}



	/// <summary>
	/// Returns the index just past the match, not its start: "abcdef" and "cd" give 4. Characters
	/// compare ordinally, and an empty search gives -1.
	/// </summary>
	public static int SearchAfter(this StringBuilder source, string search) => source.SearchAfter(0, search);

	/// <summary>
	/// Searches for the index of the search string
	/// </summary>
	public static int SearchAfter(this StringBuilder source, int offset, string search)
	{
		// Cannot find a string that is zero length
		if (search.Length == 0)
			return -1;

		// If the string left in this is smaller than the string search then return null
		if (source.Length - offset < search.Length)
			return -1;

		// Go through this to find the first character of the string search
		for (var i = offset; i <= source.Length - search.Length; i++)
		{
			// Start at zero characters checked for the string search
			var sl = 0;
			// Loop until all the characters in the string search have been checked
			// or the characters dont match
			while (sl < search.Length)
			{
				// If this and tring don't match then exit the loop
				if (source[i + sl] != search[sl])
					break;
				// Increment the count of characters in the sting search that have been found
				sl++;
			}
			// If have found the entire matching string then return 
			if (sl == search.Length)
				return i + search.Length;
		}
		return -1;
	}

	/// <summary>
	/// Gets the end of the first search in the source string builder
	/// </summary>
	public static int IndexOfEnd(this StringBuilder source, string search) => source.IndexOfEnd(search, 0);

	/// <summary>
	/// Gets the end of the first search in the source string builder
	/// </summary>
	public static int IndexOfEnd(this StringBuilder source, string search, int offset)
	{
		// Same result as SearchAfter: the end of the first match, or -1.
		var i = source.IndexOf(search, offset);
		if (i is not -1)
			i += search.Length;
		return i;
	}

	/// <summary>
	/// Gets the first index to match the string in this
	/// </summary>
	public static int IndexOf(this StringBuilder source, string search) => source.IndexOf(search, 0);

	/// <summary>
	/// Gets the first index to match the string in this string builfer
	/// </summary>
	public static int IndexOf(this StringBuilder source, string search, int offset)
	{
		// Cannot find a string that is zero length
		if (search.Length == 0)
			return -1;

		// If the string left in this is smaller than the string search then return null
		if (source.Length - offset < search.Length)
			return -1;

		// Go through this to find the first character of the string search
		for (var i = offset; i <= source.Length - search.Length; i++)
		{
			// Start at zero characters checked for the string search
			var sl = 0;
			// Loop until all the characters in the string search have been checked
			// or the characters dont match
			while (sl < search.Length)
			{
				// If this and tring don't match then exit the loop
				if (source[i + sl] != search[sl])
					break;
				// Increment the count of characters in the sting search that have been found
				sl++;
			}
			// If have found the entire matching string then return 
			if (sl == search.Length)
				return i;
		}
		return -1;
	}


	/// <summary>
	/// The result is never longer than length: "abcdefgh" at 6 gives "abc...", and when length is
	/// shorter than the marker the text is cut without it.
	/// </summary>
	public static string Truncate(this string source, int length, string trim = "...")
	{
		if (source == null) return null;

		if (source.Length <= length) return source;

		if (length < trim.Length) return source.Substring(0, length);

		return source.Substring(0, length - trim.Length) + trim;
	}

	/// <summary>
	/// Reads the digits of the string in the radix, returns null if empty, not a number or larger than the maximum
	/// </summary>
	static ulong? ToNumber(this string source, int radix, ulong maximum)
	{
		if (string.IsNullOrEmpty(source)) return null;
		ulong value = 0;
		// Letters map to 10 to 35, so radices up to 36 work; any other character maps to radix and
		// is rejected.
		foreach (var ch in source.ToUpperInvariant())
		{
			var digit = ch >= '0' && ch <= '9' ? ch - '0' : ch >= 'A' && ch <= 'Z' ? ch - 'A' + 10 : radix;
			if (digit >= radix)
				return null;
			// value is at most maximum before the multiply, and maximum is at most int.MaxValue
			// here, so the product cannot overflow a ulong. "100" in radix 16 is 256, above
			// byte.MaxValue, so ToByte gives null.
			value = value * (ulong)radix + (ulong)digit;
			if (value > maximum)
				return null;
		}
		return value;
	}

	/// <summary>
	/// The casts never truncate because ToNumber already capped the value.
	/// </summary>
	public static int? ToInt32(this string source, int radix) => (int?)source.ToNumber(radix, int.MaxValue);

	public static int? ToInt32(this string source, int radix, int @default) => source.ToInt32(radix) ?? @default;

	public static byte? ToByte(this string source, int radix) => (byte?)source.ToNumber(radix, byte.MaxValue);

	public static ushort? ToUInt16(this string source, int radix) => (ushort?)source.ToNumber(radix, ushort.MaxValue);

}
