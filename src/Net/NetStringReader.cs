/*
 * Parses text from a single string by moving a forward-only cursor through it. The cursor is
 * `_Index`, and it is shared by every method. The low-level readers return the slice they consume
 * and advance `_Index`. The peek and search helpers look ahead without moving. The token,
 * quoted-string, time, zone, date, IPv4 and line parsers are built on top of these. The date/time
 * parsers save the cursor on entry and restore it on failure, so a caller can try one format after
 * another from the same spot. Parsed date/times are normalised to UTC and then returned as local
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Platform;
using Platform.Extensions;

namespace Platform.Net
{
	/// <summary>
	/// A cursor over one immutable string; all reads move forward and no method rewinds past the
	/// start position a parser saved itself.
	/// </summary>
	public class NetStringReader
	{
		/// <summary>
		/// The whole text being parsed; it is never modified, only sliced.
		/// </summary>
		private string _Source;
		/// <summary>
		/// Offset of the next unread character, kept between 0 and `_Source.Length`; it starts at
		/// 0.
		/// </summary>
		private int _Index;

		public NetStringReader(string source)
		{
			_Source = source;
		}

		/// <summary>
		/// True once every character has been consumed; `Peek` returns -1 in the same state.
		/// </summary>
		public bool EndOfString { get { return _Index == _Source.Length; } }
		public string Source { get { return _Source; } }

		/// <summary>
		/// Reads up to `length` characters, clamped to what remains, so near the end it can return
		/// fewer than asked. With "ab" left, Read(5) returns "ab". The finally block advances the
		/// cursor after the substring has been taken.
		/// </summary>
		public string Read(int length)
		{
			length = Math.Min(length, _Source.Length - _Index);
			try { return _Source.Substring(_Index, length); }
			finally { _Index += length; }
		}

		/// <summary>
		/// Returns everything from the cursor on and leaves the reader at end of string.
		/// </summary>
		public string ReadAll()
		{
			try { return _Source.Substring(_Index); }
			finally { _Index = _Source.Length; }
		}

		/// <summary>
		/// Advances by `count`, clamped to the end so the cursor never passes `_Source.Length`.
		/// </summary>
		public void Skip(int count)
		{
			_Index = Math.Min(_Source.Length, _Index + count);
		}

		/// <summary>
		/// Returns the next character as an int without consuming it, or -1 at the end, so callers
		/// can compare against a char without a separate end check.
		/// </summary>
		public int Peek()
		{
			if (_Index == _Source.Length) return -1;
			return _Source[_Index];
		}

		/// <summary>
		/// The result is the distance from the cursor, not an absolute position. At cursor 1 in
		/// "abc;d", IndexOf(';') gives 2, which can be passed straight to `Read(int)`.
		/// </summary>
		public int IndexOf(char c)
		{
			int ix = _Source.IndexOf(c, _Index);
			if (ix == -1) return -1;
			return ix - _Index;
		}

		/// <summary>
		/// Same relative result as `IndexOf`, for the first of several terminator characters.
		/// </summary>
		public int IndexOfAny(params char[] terminators)
		{
			int ix = _Source.IndexOfAny(terminators, _Index);
			if (ix == -1) return -1;
			return ix - _Index;
		}

		/// <summary>
		/// Returns the index of the first pattern in list order that matches at the cursor, or -1;
		/// nothing is consumed. Order matters when one pattern is a prefix of another, because the
		/// earlier one wins. A pattern running past the end of the source fails, because the loop
		/// stops with `j` short of the pattern length.
		/// </summary>
		public int StartsWith(params string[] patterns)
		{
			for (int i = 0; i < patterns.Length; i++)
			{
				int j = 0;
				string pattern = patterns[i];

				for (int k = _Index; j < pattern.Length && k < _Source.Length; j++, k++)
				{
					if (pattern[j] != _Source[k]) break;
				}

				if (j == pattern.Length) return i;
			}

			return -1;
		}

		/// <summary>
		/// Case-insensitive variant: both the pattern and each source character are lowercased
		/// before comparison. With `nocase` false it delegates to the exact-match overload.
		/// </summary>
		public int StartsWith(bool nocase, params string[] patterns)
		{
			if (!nocase) return StartsWith(patterns);

			for (int i = 0; i < patterns.Length; i++)
			{
				int j = 0;
				string pattern = patterns[i].ToLower();

				for (int k = _Index; j < pattern.Length && k < _Source.Length; j++, k++)
				{
					if (pattern[j] != char.ToLower(_Source[k])) break;
				}

				if (j == pattern.Length) return i;
			}

			return -1;
		}

		/// <summary>
		/// Like `StartsWith`, but on a match it also consumes the matched pattern. It returns the
		/// pattern's index so callers can map it to a value, as the month parsers do by adding 1.
		/// </summary>
		public int ReadPattern(params string[] patterns)
		{
			int ret = StartsWith(patterns);
			if (ret != -1) _Index += patterns[ret].Length;
			return ret;
		}

		/// <summary>
		/// Case-insensitive form of `ReadPattern`. The cursor advances by the pattern's length,
		/// which equals the matched source length.
		/// </summary>
		public int ReadPattern(bool nocase, params string[] patterns)
		{
			int ret = StartsWith(nocase, patterns);
			if (ret != -1) _Index += patterns[ret].Length;
			return ret;
		}

		/// <summary>
		/// Consumes one character only when it equals `value`, and reports whether it did.
		/// </summary>
		public bool Read(char value)
		{
			if (Peek() != value) return false;
			_Index++;
			return true;
		}

		/// <summary>
		/// Returns `value` when it was found and consumed, or "" with the cursor unchanged.
		/// </summary>
		public string Read(string value)
		{
			if (ReadPattern(value) != 0) return ""; else return value;
		}

		/// <summary>
		/// Reads up to, but not including, the first terminator. If no terminator lies ahead it
		/// returns "" and leaves the cursor where it was.
		/// </summary>
		public string ReadIfTerminated(params char[] terminators)
		{
			int l = IndexOfAny(terminators);
			if (l == -1) return "";
			return Read(l);
		}

		/// <summary>
		/// Reads up to the first terminator, which stays unconsumed, or the rest of the string when
		/// there is none.
		/// </summary>
		public string ReadAllOrUntil(params char[] terminators)
		{
			int l = IndexOfAny(terminators);
			if (l == -1) return ReadAll();
			return Read(l);
		}

		public string ReadAllOrUntil(char terminator)
		{
			int l = IndexOf(terminator);
			if (l == -1) return ReadAll();
			return Read(l);
		}

		/// <summary>
		/// Consumes the longest run of characters that belong to `set`; it returns "" without
		/// moving if the next character is outside it.
		/// </summary>
		public string ReadWhile(params char[] set)
		{
			int j = _Index;
			for (; j < _Source.Length; j++) if (!set.Contains(_Source[j])) break;
			try { return _Source.Substring(_Index, j - _Index); }
			finally { _Index = j; }
		}

		public string ReadWhile(Func<char, bool> condition)
		{
			int j = _Index;
			for (; j < _Source.Length; j++) if (!condition(_Source[j])) break;
			try { return _Source.Substring(_Index, j - _Index); }
			finally { _Index = j; }
		}

		/// <summary>
		/// Reads at most `count` matching characters. The count check runs after each accepted
		/// character, so with count 2 on "15 Sep" it returns "15", and on "6 Nov" it returns "6".
		/// </summary>
		public string ReadWhile(int count, Func<char, bool> condition)
		{
			int j = _Index;
			for (; j < _Source.Length; j++, count--) if (!condition(_Source[j]) || count <= 0) break;
			try { return _Source.Substring(_Index, j - _Index); }
			finally { _Index = j; }
		}

		/// <summary>
		/// `LWS` holds the linear whitespace used by `Skip`, and `TOKEN` holds the punctuation
		/// accepted in tokens alongside letters and digits.
		/// </summary>
		static public readonly char[] LWS = new char[] { ' ', '\t' };
		static public readonly char[] TOKEN = new char[] { '-', '.', '!', '%', '*', '_', '+', '\'', '`', '~' };
		static public readonly char[] DIGITS = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

		/// <summary>
		/// Skips spaces and tabs only, not line breaks.
		/// </summary>
		public void Skip()
		{
			SkipWhile(LWS);
		}

		public void SkipWhile(params char[] chars)
		{
			while (_Index < _Source.Length)
			{
				if (chars.Contains(_Source[_Index]))
				{
					_Index++;
				}
				else
				{
					break;
				}
			}
		}

		/// <summary>
		/// True when the next character could begin a token: a letter, a digit, or one of the
		/// `TOKEN` symbols.
		/// </summary>
		public bool StartsWithToken()
		{
			return
				!EndOfString
				&&
				(char.IsLetterOrDigit(_Source[_Index]) || TOKEN.Contains(_Source[_Index]));
		}

		/// <summary>
		/// Collects consecutive token characters; it returns "" if the cursor is not on one.
		/// </summary>
		public string ReadToken()
		{
			StringBuilder ret = new StringBuilder();
			while (_Index < _Source.Length)
			{
				if (
					char.IsLetterOrDigit(_Source[_Index])
					||
					TOKEN.Contains(_Source[_Index])
				)
				{
					ret.Append(_Source[_Index]);
					_Index++;
				}
				else
				{
					break;
				}
			}
			return ret.ToString();
		}

		/// <summary>
		/// Joins tokens separated by spaces and keeps the inner spacing. Only trailing spaces are
		/// trimmed, although they are still consumed. "no-cache  private;" yields "no-cache
		/// private", and the cursor stops at ';'.
		/// </summary>
		public string ReadTokens()
		{
			StringBuilder sb = new StringBuilder();
			while (StartsWithToken())
			{
				sb.Append(ReadToken());
				sb.Append(ReadWhile(' '));
			}
			return sb.ToString().TrimEnd();
		}

		public string ReadQuotedString()
		{
			return ReadEscapedString('"', '"', '\\', null);
		}

		public delegate char CharacterConvertDelegate(char c);

		/// <summary>
		/// Returns null without moving if the cursor is not on `start`. Returns null after
		/// consuming the rest if `stop` never appears. The character after `escape` is taken
		/// literally, or passed through `escaper` when one is given. Reading "a\"b" between quotes
		/// yields a"b, and the closing `stop` is consumed.
		/// </summary>
		public string ReadEscapedString(char start, char stop, char escape, CharacterConvertDelegate escaper)
		{
			StringBuilder sb = new StringBuilder();

			if (_Index < _Source.Length && _Source[_Index] == start) _Index++; else return null;

			bool process_escape = false;

			while (_Index < _Source.Length)
			{
				if (process_escape)
				{
					if (escaper != null)
						sb.Append(escaper(_Source[_Index]));
					else
						sb.Append(_Source[_Index]);
					process_escape = false;
				}
				else if (_Source[_Index] == escape)
				{
					process_escape = true;
				}
				else if (_Source[_Index] == stop)
				{
					_Index++;
					return sb.ToString();
				}
				else
				{
					sb.Append(_Source[_Index]);
				}
				// Reached for every branch except the closing `stop`, so escape markers and
				// literal characters each advance exactly one position.
				_Index++;
			}

			// Invalid
			return null;
		}

		public string ReadTokenOrQuotedString()
		{
			// A leading double quote selects quoted-string parsing; otherwise a bare token is
			// read.
			return (Peek() == '"') ? ReadQuotedString() : ReadToken();
		}

		public string ReadTokensOrQuotedString()
		{
			return (Peek() == '"') ? ReadQuotedString() : ReadTokens();
		}

		/// <summary>
		/// A zone abbreviation paired with its offset from UTC in hours; fractional values such as
		/// 5.75 express minute offsets.
		/// </summary>
		public class TimeZone
		{
			public TimeZone(string name, double offset) { Name = name; Offset = offset; }
			public string Name { get; private set; }
			public double Offset { get; private set; }
		}

		static public readonly string[] ShortDayNames = new string[] { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };
		static public readonly string[] LongDayNames = new string[] { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };
		static public readonly string[] ShortMonthNames = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
		/// <summary>
		/// Matched case-sensitively by `ReadZone`. Several names are prefixes of others, so
		/// `ReadZone` picks the longest match.
		/// </summary>
		static public readonly TimeZone[] TimeZones = new TimeZone[] {
			new TimeZone("A", 1),
			new TimeZone("ACDT", 10.5),
			new TimeZone("ACST", 9.5),
			new TimeZone("ADT", -3),
			new TimeZone("AEDT", 11),
			new TimeZone("AEST", 10),
			new TimeZone("AFT", 4.5),
			new TimeZone("AKDT", -8),
			new TimeZone("AKST", -9),
			new TimeZone("ALMT", 6),
			new TimeZone("ANAST", 12),
			new TimeZone("ANAT", 12),
			new TimeZone("AQTT", 5),
			new TimeZone("ART", -3),
			new TimeZone("AST", -4),
			new TimeZone("AWDT", 9),
			new TimeZone("AWST", 8),
			new TimeZone("AZOST", 0),
			new TimeZone("AZOT", -1),
			new TimeZone("AZST", 5),
			new TimeZone("AZT", 4),
			new TimeZone("B", 2),
			new TimeZone("BNT", 8),
			new TimeZone("BOT", -4),
			new TimeZone("BRST", -2),
			new TimeZone("BRT", -3),
			new TimeZone("BST", 1),
			new TimeZone("BTT", 6),
			new TimeZone("C", 3),
			new TimeZone("CAST", 8),
			new TimeZone("CAT", 2),
			new TimeZone("CCT", 6.5),
			new TimeZone("CDT", -5),
			new TimeZone("CEST", 2),
			new TimeZone("CET", 1),
			new TimeZone("CHADT", 13.75),
			new TimeZone("CHAST", 12.75),
			new TimeZone("CKT", -10),
			new TimeZone("CLST", -3),
			new TimeZone("CLT", -4),
			new TimeZone("COT", -5),
			new TimeZone("CST", -6),
			new TimeZone("CVT", -1),
			new TimeZone("CXT", 7),
			new TimeZone("ChST", 10),
			new TimeZone("D", 4),
			new TimeZone("DAVT", 7),
			new TimeZone("E", 5),
			new TimeZone("EASST", -5),
			new TimeZone("EAST", -6),
			new TimeZone("EAT", 3),
			new TimeZone("ECT", -5),
			new TimeZone("EDT", -4),
			new TimeZone("EEST", 3),
			new TimeZone("EET", 2),
			new TimeZone("EGST", 0),
			new TimeZone("EGT", -1),
			new TimeZone("EST", -5),
			new TimeZone("ET", -5),
			new TimeZone("F", 6),
			new TimeZone("FJST", 13),
			new TimeZone("FJT", 12),
			new TimeZone("FKST", -3),
			new TimeZone("FKT", -4),
			new TimeZone("FNT", -2),
			new TimeZone("G", 7),
			new TimeZone("GALT", -6),
			new TimeZone("GAMT", -9),
			new TimeZone("GET", 4),
			new TimeZone("GFT", -3),
			new TimeZone("GILT", 12),
			new TimeZone("GMT", 0),
			new TimeZone("GST", 4),
			new TimeZone("GYT", -4),
			new TimeZone("H", 8),
			new TimeZone("HAA", -3),
			new TimeZone("HAC", -5),
			new TimeZone("HADT", -9),
			new TimeZone("HAE", -4),
			new TimeZone("HAP", -7),
			new TimeZone("HAR", -6),
			new TimeZone("HAST", -10),
			new TimeZone("HAT", -2.5),
			new TimeZone("HAY", -8),
			new TimeZone("HKT", 8),
			new TimeZone("HLV", -4.5),
			new TimeZone("HNA", -4),
			new TimeZone("HNC", -6),
			new TimeZone("HNE", -5),
			new TimeZone("HNP", -8),
			new TimeZone("HNR", -7),
			new TimeZone("HNT", -3.5),
			new TimeZone("HNY", -9),
			new TimeZone("HOVT", 7),
			new TimeZone("I", 9),
			new TimeZone("ICT", 7),
			new TimeZone("IDT", 3),
			new TimeZone("IOT", 6),
			new TimeZone("IRDT", 4.5),
			new TimeZone("IRKST", 9),
			new TimeZone("IRKT", 9),
			new TimeZone("IRST", 3.5),
			new TimeZone("JST", 9),
			new TimeZone("K", 10),
			new TimeZone("KGT", 6),
			new TimeZone("KRAST", 8),
			new TimeZone("KRAT", 8),
			new TimeZone("KST", 9),
			new TimeZone("KUYT", 4),
			new TimeZone("L", 11),
			new TimeZone("LHDT", 11),
			new TimeZone("LHST", 10.5),
			new TimeZone("LINT", 14),
			new TimeZone("M", 12),
			new TimeZone("MAGST", 12),
			new TimeZone("MAGT", 12),
			new TimeZone("MART", -9.5),
			new TimeZone("MAWT", 5),
			new TimeZone("MDT", -6),
			new TimeZone("MESZ", 2),
			new TimeZone("MEZ", 1),
			new TimeZone("MHT", 12),
			new TimeZone("MMT", 6.5),
			new TimeZone("MSD", 4),
			new TimeZone("MSK", 4),
			new TimeZone("MST", -7),
			new TimeZone("MUT", 4),
			new TimeZone("MVT", 5),
			new TimeZone("MYT", 8),
			new TimeZone("N", -1),
			new TimeZone("NCT", 11),
			new TimeZone("NDT", -2.5),
			new TimeZone("NFT", 11.5),
			new TimeZone("NOVST", 7),
			new TimeZone("NOVT", 6),
			new TimeZone("NPT", 5.75),
			new TimeZone("NST", -3.5),
			new TimeZone("NUT", -11),
			new TimeZone("NZDT", 13),
			new TimeZone("NZST", 12),
			new TimeZone("O", -2),
			new TimeZone("OMSST", 7),
			new TimeZone("OMST", 7),
			new TimeZone("P", -3),
			new TimeZone("PDT", -7),
			new TimeZone("PET", -5),
			new TimeZone("PETST", 12),
			new TimeZone("PETT", 12),
			new TimeZone("PGT", 10),
			new TimeZone("PHOT", 13),
			new TimeZone("PHT", 8),
			new TimeZone("PKT", 5),
			new TimeZone("PMDT", -2),
			new TimeZone("PMST", -3),
			new TimeZone("PONT", 11),
			new TimeZone("PST", -8),
			new TimeZone("PT", -8),
			new TimeZone("PWT", 9),
			new TimeZone("PYST", -3),
			new TimeZone("PYT", -4),
			new TimeZone("Q", -4),
			new TimeZone("R", -5),
			new TimeZone("RET", 4),
			new TimeZone("S", -6),
			new TimeZone("SAMT", 4),
			new TimeZone("SAST", 2),
			new TimeZone("SBT", 11),
			new TimeZone("SCT", 4),
			new TimeZone("SGT", 8),
			new TimeZone("SRT", -3),
			new TimeZone("SST", -11),
			new TimeZone("T", -7),
			new TimeZone("TAHT", -10),
			new TimeZone("TFT", 5),
			new TimeZone("TJT", 5),
			new TimeZone("TKT", 13),
			new TimeZone("TLT", 9),
			new TimeZone("TMT", 5),
			new TimeZone("TVT", 12),
			new TimeZone("U", -8),
			new TimeZone("ULAT", 8),
			new TimeZone("UT", 0),
			new TimeZone("UTC", 0),
			new TimeZone("UYST", -2),
			new TimeZone("UYT", -3),
			new TimeZone("UZT", 5),
			new TimeZone("V", -9),
			new TimeZone("VET", -4.5),
			new TimeZone("VLAST", 11),
			new TimeZone("VLAT", 11),
			new TimeZone("VUT", 11),
			new TimeZone("W", -10),
			new TimeZone("WAST", 2),
			new TimeZone("WAT", 1),
			new TimeZone("WEST", 1),
			new TimeZone("WESZ", 1),
			new TimeZone("WET", 0),
			new TimeZone("WEZ", 0),
			new TimeZone("WFT", 12),
			new TimeZone("WGST", -2),
			new TimeZone("WGT", -3),
			new TimeZone("WIB", 7),
			new TimeZone("WIT", 9),
			new TimeZone("WITA", 8),
			new TimeZone("WT", 0),
			new TimeZone("X", -11),
			new TimeZone("Y", -12),
			new TimeZone("YAKST", 10),
			new TimeZone("YAKT", 10),
			new TimeZone("YAPT", 10),
			new TimeZone("YEKST", 6),
			new TimeZone("YEKT", 6),
			new TimeZone("Z", 0),
		};

		//
		// Example:
		//   12:25:15
		//

		public TimeSpan? ReadTime()
		{
			// Hours, minutes and seconds must each be exactly two characters, so "8:49:37" is
			// rejected because Read(2) returns "8:". Any failure rewinds to the saved position.
			int pos = _Index;

			int hours = Read(2).ToInt32(10, -1).Value;
			if (0 <= hours && hours <= 23 && Read(1) == ":")
			{
				int minutes = Read(2).ToInt32(10, -1).Value;

				if (0 <= minutes && minutes <= 59 && Read(1) == ":")
				{
					int seconds = Read(2).ToInt32(10, -1).Value;

					if (0 <= seconds && seconds <= 59)
					{
						return new TimeSpan(hours, minutes, seconds);
					}
				}
			}

			_Index = pos;
			return null;
		}

		//
		// Example:
		//   15 Sep 09
		//

		public DateTime? ReadDate1()
		{
			int pos = _Index;

			// The day may be one or two digits; the 0 passed as the fallback is rejected by the
			// `day != 0` test.
			int day = ReadWhile(2, (c) => char.IsDigit(c)).ToInt32(10, 0).Value;

			if (day != 0 && Read(1) == " ")
			{
				// A case-insensitive match of a month abbreviation gives an index 0–11. Adding 1
				// gives the month number, and a miss (-1) becomes 0.
				int month = ReadPattern(true, ShortMonthNames) + 1;

				if (month != 0 && Read(1) == " ")
				{
					// A two-digit year is windowed: "09" gives 1909 and is lifted to 2009, while
					// "94" stays 1994.
					int year = Read(2).ToInt32(10, -1).Value + 1900;
					if (1900 <= year && year < 1950) year += 100;

					// Checks the day against the real month length, so "31 Feb 09" fails. The
					// trailing space before the time is consumed here.
					if (year >= 1900 && day <= DateTime.DaysInMonth(year, month) && Read(1) == " ")
					{
						return new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);
					}
				}
			}

			_Index = pos;
			return null;
		}

		//
		// Example:
		//   15 Sep 2009
		//

		public DateTime? ReadDate2()
		{
			int pos = _Index;

			// Same shape as `ReadDate1`, but with a four-digit year taken as written.
			int day = ReadWhile(2, (c) => char.IsDigit(c)).ToInt32(10, 0).Value;

			if (day != 0 && Read(1) == " ")
			{
				int month = ReadPattern(true, ShortMonthNames) + 1;

				if (month != 0 && Read(1) == " ")
				{
					int year = Read(4).ToInt32(10, -1).Value;

					if (year > 0 && day <= DateTime.DaysInMonth(year, month) && Read(1) == " ")
					{
						return new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);
					}
				}
			}

			_Index = pos;
			return null;
		}

		//
		// Example:
		//   15-Sep-09
		//

		public DateTime? ReadDate3()
		{
			int pos = _Index;

			// The day here must be exactly two characters, because the hyphens in "15-Sep-09"
			// separate the fields.
			int day = Read(2).ToInt32(10, 0).Value;

			if (day != 0 && Read(1) == "-")
			{
				int month = ReadPattern(true, ShortMonthNames) + 1;

				if (month != 0 && Read(1) == "-")
				{
					int year = Read(2).ToInt32(10, -1).Value + 1900;
					if (1900 <= year && year < 1950) year += 100;

					if (year >= 1900 && day <= DateTime.DaysInMonth(year, month) && Read(1) == " ")
					{
						return new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);
					}
				}
			}

			_Index = pos;
			return null;
		}

		//
		// Example:
		//   +1300
		//

		public TimeSpan? ReadZone()
		{
			// Named zones are matched case-sensitively. Because matches are ordered longest first,
			// "EST" wins over "E" when the input starts with "EST".
			int pos = _Index;

			var named = TimeZones.Where(z => StartsWith(z.Name) == 0).OrderByDescending(z => z.Name.Length).FirstOrDefault();

			if (named != null)
			{
				_Index += named.Name.Length;
				return TimeSpan.FromHours(named.Offset);
			}

			// +1300
			// -1300

			string sign = Read(1);

			// The numeric form is a sign followed by two-digit hours and two-digit minutes.
			// "+0530" gives 5h30m, and "-0130" gives -1h-30m, with both parts negated.
			switch (sign)
			{
				case "-":
				case "+":
					{
						int hours = Read(2).ToInt32(10, -1).Value;

						if (hours != -1)
						{
							int minutes = Read(2).ToInt32(10, -1).Value;

							if (minutes != -1)
							{
								if (sign == "-")
								{
									return new TimeSpan(-hours, -minutes, 0);
								}
								else
								{
									return new TimeSpan(hours, minutes, 0);
								}
							}
						}
					}
					break;
			}

			_Index = pos;
			return null;
		}

		//
		// HTTP/1.1 uses the zone abbreviation from RFC 822 [RFC822] and
		// defines the additional abbreviation for Coordinated Universal Time, UTC.
		//
		// Example:
		//   Sun, 06 Nov 94 08:49:37 GMT
		//	 Sun, 6 Nov 94 08:49:37 EST
		//

		public DateTime? ReadDateTimeRfc822()
		{
			// The leading day name and ", " are optional, since their results are ignored. Date
			// and time must follow, with `ReadDate1` supplying a two-digit year.
			int pos = _Index;

			ReadPattern(true, ShortDayNames);
			Read(", ");

			var date = ReadDate1();

			if (date != null)
			{
				var time = ReadTime();

				if (time != null)
				{
					date += time;

					TimeSpan? zone = null;

					// A zone is optional; when absent the time is treated as UTC.
					if (Read(1) == " ")
					{
						zone = ReadZone();
					}

					if (zone != null)
					{
						// Subtracting the zone offset converts to UTC. For example, 08:49:37 EST
						// (-5) becomes 13:49:37 UTC before conversion to local time.
						date -= zone.Value;
					}

					return date.Value.ToLocalTime();
				}
			}

			_Index = pos;

			return null;
		}

		//
		// Sun, 06 Nov 1994 08:49:37 GMT  ; RFC 822, updated by RFC 1123
		//

		public DateTime? ReadDateTimeRfc2822()
		{
			// Same sequence as `ReadDateTimeRfc822`, but using `ReadDate2` and a four-digit year.
			int pos = _Index;

			ReadPattern(true, ShortDayNames);
			Read(", ");

			var date = ReadDate2();

			if (date != null)
			{
				var time = ReadTime();

				if (time != null)
				{
					date += time;

					TimeSpan? zone = null;

					if (Read(1) == " ")
					{
						zone = ReadZone();
					}

					if (zone != null)
					{
						date -= zone.Value;
					}

					return date.Value.ToLocalTime();
				}
			}

			_Index = pos;

			return null;
		}

		//
		// Sunday, 06-Nov-94 08:49:37 GMT ; obsolete RFC 850 format
		//

		public DateTime? ReadDateTimeRfc850()
		{
			int pos = _Index;

			// This format requires the full day name followed by ", ". It also requires a zone,
			// and returns null when none parses.
			if (ReadPattern(true, LongDayNames) != -1 && Read(2) == ", ")
			{
				var date = ReadDate3();

				if (date != null)
				{
					var time = ReadTime();

					if (time != null && Read(1) == " ")
					{
						date += time;

						var zone = ReadZone();

						if (zone != null)
						{
							date -= zone.Value;

							return date.Value.ToLocalTime();
						}
					}
				}
			}

			_Index = pos;

			return null;
		}

		//
		// Sun, 06 Nov 1994 08:49:37 GMT  ; RFC 822, updated by RFC 1123
		//

		public DateTime? ReadDateTimeRfc1123()
		{
			int pos = _Index;

			// Identical in behaviour to `ReadDateTimeRfc2822`: optional short day name, four-digit
			// year, optional zone.
			ReadPattern(true, ShortDayNames);
			Read(", ");

			var date = ReadDate2();

			if (date != null)
			{
				var time = ReadTime();

				if (time != null)
				{
					date += time;

					TimeSpan? zone = null;

					if (Read(1) == " ")
					{
						zone = ReadZone();
					}

					if (zone != null)
					{
						date -= zone.Value;
					}

					return date.Value.ToLocalTime();
				}
			}

			_Index = pos;

			return null;
		}

		//
		// Sun Nov  6 08:49:37 1994       ; ANSI C's asctime() format
		//

		public DateTime? ReadDateTimeAscTime()
		{
			int pos = _Index;

			// Field order is day name, month, day, time, year. No zone is read, so the time is
			// taken as UTC.
			if (ReadPattern(true, ShortDayNames) != -1 && Read(1) == " ")
			{
				int month = ReadPattern(true, ShortMonthNames) + 1;

				if (month != 0 && Read(1) == " ")
				{
					// The day field is two characters and trimmed, so the space-padded " 6" in
					// "Nov  6" parses as 6.
					int day = Read(2).Trim().ToInt32(10, -1).Value;

					if (day > 0 && Read(1) == " ")
					{
						var time = ReadTime();

						if (time != null && Read(1) == " ")
						{
							int year = Read(4).ToInt32(10, -1).Value;

							if (year > 0 && day <= DateTime.DaysInMonth(year, month))
							{
								return (new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc) + time.Value).ToLocalTime();
							}
						}
					}
				}
			}

			_Index = pos;

			return null;
		}

		/// <summary>
		/// Tries the three accepted formats in turn. Each parser rewinds on failure, so every
		/// attempt starts from the same position; the first success wins.
		/// </summary>
		public DateTime? ReadDateTimeHttp()
		{
			DateTime? date;

			date = ReadDateTimeRfc1123();
			if (date == null) date = ReadDateTimeRfc850();
			if (date == null) date = ReadDateTimeAscTime();

			return date;
		}

		/// <summary>
		/// Requires four decimal octets of at most 255, with dots between the first three. The
		/// returned text is rebuilt from the parsed numbers rather than sliced from the source.
		/// </summary>
		public string ReadIp4Address()
		{
			int pos = _Index;

			var numbers = new int[4];

			for (int i = 0; i < 4; i++)
			{
				int? v = ReadWhile(DIGITS).ToInt32(10);
				// Any bad octet or missing dot rewinds to the saved position, so a failed parse
				// consumes nothing.
				if (v == null || v > 255 || (i < 3 && ReadPattern(".") == -1)) { _Index = pos; return null; }
				numbers[i] = v.Value;
			}

			return string.Format("{0}.{1}.{2}.{3}", numbers[0], numbers[1], numbers[2], numbers[3]);
		}

		/// <summary>
		/// Accepts "\n", "\r" and "\r\n" as line endings; the extra check consumes the '\n' of a
		/// CRLF pair. When `ignoreEmptyLines` is set, blank lines are skipped. A final line without
		/// a terminator is still returned. Null is returned only when nothing remains.
		/// </summary>
		public string ReadLine(bool ignoreEmptyLines)
		{
			StringBuilder sb = new StringBuilder();

			while (_Index < _Source.Length)
			{
				char c = _Source[_Index++];
				// Looks one character ahead, using '\0' at the end, so a '\r' can tell whether a
				// '\n' follows.
				char n = _Index < _Source.Length ? _Source[_Index] : '\0';
				if (c == '\n')
				{
					if (sb.Length > 0 || !ignoreEmptyLines)
					{
						return sb.ToString();
					}
					else
					{
						sb.Length = 0;
						continue;
					}
				}
				else if (c == '\r')
				{
					if (n == '\n') _Index++;
					if (sb.Length > 0 || !ignoreEmptyLines)
					{
						return sb.ToString();
					}
					else
					{
						sb.Length = 0;
						continue;
					}
				}
				else
				{
					sb.Append(c);
				}
			}

			if (sb.Length > 0) return sb.ToString();

			return null;
		}

		/// <summary>
		/// Calls `ReadLine` lazily until it returns null, so the cursor advances only as the
		/// sequence is enumerated. With `ignoreEmptyLines` false, "a\n\nb" yields "a", "" and "b".
		/// </summary>
		public IEnumerable<string> ReadAllLines(bool ignoreEmptyLines)
		{
			while (true)
			{
				var line = ReadLine(ignoreEmptyLines);
				if (line == null) yield break;
				yield return line;
			}
		}
	}
}
