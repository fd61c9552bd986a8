/*
 * LINQ helpers: Min and Max variants that return a caller default for empty sequences, an eager
 * ForEach, a join of distinct string forms, and a longest common prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Platform.Extensions
{
	public static class IEnumerableExtensions
	{
		public static T MinOrDefault<T>(
			this IEnumerable<T> source,
			T value)
		{
			// Count() enumerates the whole source before Min enumerates it again, so the sequence
			// is walked twice. The same holds for the other three variants.
			if (source.Count() == 0)
			{
				return value;
			}

			return source.Min();
		}


		public static U MinOrDefault<T, U>(
			this IEnumerable<T> source,
			Func<T, U> accesser,
			U value)
		{
			if (source.Count() == 0)
			{
				return value;
			}

			return source.Min(accesser);
		}


		public static T MaxOrDefault<T>(
			this IEnumerable<T> source,
			T value)
		{
			if (source.Count() == 0)
			{
				return value;
			}

			return source.Max();
		}


		public static U MaxOrDefault<T, U>(
			this IEnumerable<T> source,
			Func<T, U> accesser,
			U value)
		{
			if (source.Count() == 0)
			{
				return value;
			}

			return source.Max(accesser);
		}


		public static void ForEach<T>(
			this IEnumerable<T> source,
			Action<T> action)
		{
			foreach (var item in source)
			{
				action(item);
			}
		}


		/// <summary>
		/// A null source gives an empty string. Items are compared by their ToString text, so [1,
		/// 2, 1] joined with "," gives "1,2".
		/// </summary>
		public static string JoinDistinct<T>(this IEnumerable<T> source, string seperator)
		{
			if (source == null)
				return "";
			return string.Join(seperator, source.Select(s => s.ToString()).Distinct().ToArray());
		}


		/// <summary>
		/// The candidate prefix is the first string cut to the shortest length, checked index by
		/// index against the rest. At the first mismatch at index i, it returns the first i
		/// characters. For example, case-insensitive ["flower", "Flow", "flight"] has length 4 and
		/// candidate "flow"; index 2 differs ('o' vs 'i'), giving "fl".
		/// </summary>
		public static string LongestCommonPrefix(
			this IEnumerable<string> source,
			bool caseInsensitive)
		{
			// If no items then empty string
			if (source.Count() == 0)
			{
				return "";
			}

			// Shortest string in collection determines max length
			var length = source.Min(s => s.Length);
			// Any empty string in the set makes the prefix empty.
			if (length == 0)
			{
				return "";
			}

			// Get candidate for longest substring
			var original = source.First()
				.Substring(0, length);

			// Case compare
			if (caseInsensitive)
			{
				for (var i = 0; i < length; ++i)
				{
					if (source.Skip(1)
						.Any(s => char.ToUpper(s[i]) != char.ToUpper(original[i])))
					{
						return original.Substring(0, i);
					}
				}
			}

			// Lexical compare
			else
			{
				for (var i = 0; i < length; ++i)
				{
					if (source.Skip(1)
						.Any(s => s[i] != original[i]))
					{
						return original.Substring(0, i);
					}
				}
			}

			// Done
			return original;
		}
	}
}
