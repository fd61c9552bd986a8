/*
 * Checks the string and StringBuilder helpers: radix number parsing with null on bad or
 * out-of-range text, URI and JSON escaping, wildcard matching, splitting, searching, file-name
 * cleanup and truncation.
 */
using System;
using System.Linq;
using System.Text;
using Platform.Extensions;
using Xunit;

namespace Platform.Tests;

public class StringExtensionsTests
{
	[Fact]
	public void NumberConversionsReadTheRadixAndRejectWhatIsNotANumberInRange()
	{
		Assert.Equal(42, "42".ToInt32(10));
		Assert.Equal(255, "fF".ToInt32(16));
		Assert.Null("4x".ToInt32(10));
		Assert.Null("a".ToInt32(10));
		Assert.Null("".ToInt32(10));
		// 2147483648 is one past Int32.MaxValue, so it overflows to null.
		Assert.Null("2147483648".ToInt32(10));
		Assert.Equal(-1, "x".ToInt32(10, -1).Value);
		Assert.Equal(7, "7".ToInt32(10, -1).Value);
		Assert.Equal((byte)255, "255".ToByte(10));
		Assert.Null("256".ToByte(10));
		Assert.Equal((ushort)0xfe80, "fe80".ToUInt16(16));
		// Hex 10000 is 65536, one past the UInt16 range.
		Assert.Null("10000".ToUInt16(16));
	}

	[Fact]
	public void UriAndJsonEncodings()
	{
		Assert.Equal("a+b%2Fc%25", "a b/c%".UriEncode("abc", true));
		Assert.Equal("a b/c%", "a+b%2Fc%25".UriDecode(true));
		// Non-ASCII characters are escaped as UTF-8 bytes: two for é, three for €.
		Assert.Equal("%C3%A9%E2%82%AC", "é€".UriEncode("", false));
		Assert.Equal("é€ a", "%C3%A9%E2%82%AC+a".UriDecode(true));
		Assert.Equal("a+b", "a+b".UriDecode(false));
		// A truncated or non-hex escape throws exactly the base Exception type.
		Assert.Throws<Exception>(() => "a%2".UriDecode(false));
		Assert.Throws<Exception>(() => "a%zz".UriDecode(false));
		Assert.Equal(@"\""q\\ \n<\/a>\u0001", "\"q\\ \n</a>\u0001".EncodeJsonString());
	}

	[Fact]
	public void PatternMatchBacksUpToTheStarWhenTheRestDoesNotMatch()
	{
		Assert.True("file.txt".PatternMatch("*.txt", false));
		Assert.True("abc".PatternMatch("a*c", false));
		Assert.True("abc".PatternMatch("a*", false));
		// The star must end after the first c so that the pattern's c can match the second.
		Assert.True("cc".PatternMatch("*c", false));
		Assert.True("abc".PatternMatch("a?c", false));
		Assert.True("FILE.TXT".PatternMatch("*.txt", true));
		Assert.False("FILE.TXT".PatternMatch("*.txt", false));
		Assert.False("file.doc".PatternMatch("*.txt", false));
		// The whole text must match, so the extra d fails.
		Assert.False("abcd".PatternMatch("a?c", false));
	}

	[Fact]
	public void SplittingSearchingFileNamesAndTruncation()
	{
		Assert.Equal(new[] { "a", "b=c" }, "a=b=c".SplitOnce('='));
		Assert.Equal(new[] { "abc", "" }, "abc".SplitOnce('='));
		var pair = "key = value".SplitKeyAndValue('=');
		Assert.Equal("key", pair.Key);
		// The key is trimmed but the value keeps its leading space.
		Assert.Equal(" value", pair.Value);
		Assert.Equal(new[] { "a", "b" }, "a\r\n\r\nb\n".SplitLines(true));
		Assert.Equal(new[] { "a", "", "b" }, "a\r\n\r\nb\n".SplitLines(false));

		var builder = new StringBuilder("head: one; two");
		Assert.Equal(4, builder.IndexOf(":"));
		// IndexOfEnd gives the position just after the match, 4 + 1.
		Assert.Equal(5, builder.IndexOfEnd(":"));
		Assert.Equal(5, builder.SearchAfter(":"));
		Assert.Equal(-1, builder.IndexOf("three"));
		// TakePart returns the text before the separator and removes that text and the separator
		// from the builder.
		Assert.Equal("head", builder.TakePart(": "));
		Assert.Equal("one; two", builder.ToString());

		Assert.Equal("a_b", "a/b".MakeValidFileName());
		Assert.Equal("abc", "abc".Truncate(5));
		// The result, dots included, is five characters.
		Assert.Equal("ab...", "abcdefgh".Truncate(5));
	}
}
