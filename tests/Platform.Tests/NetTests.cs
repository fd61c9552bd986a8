/*
 * Checks the text reader, writer and parameter list used for network header values. A nested
 * Parameters subclass supplies the hooks NetParameters needs (a ';' separator, the separated list
 * style and item factories), so a list can be parsed from text, edited and encoded again. The
 * reader tests walk one string token by token, then cover lines and dates; the writer tests read
 * their own output back.
 */
using System;
using System.Linq;
using Platform.Net;
using Xunit;

namespace Platform.Tests;

public class NetTests
{
	static readonly DateTime Expected = new DateTime(1994, 11, 6, 8, 49, 37, DateTimeKind.Utc);

	/// <summary>
	/// Passes both constructors through so the list can build items either from the reader or from
	/// a name and value.
	/// </summary>
	class Parameter : NetParameter
	{
		public Parameter(NetStringReader reader) : base(reader) { }
		public Parameter(string name, string value) : base(name, value) { }
	}

	class Parameters : NetParameters<Parameter>
	{
		public Parameters(string source) : base(source) { }
		protected override char Seperator => ';';
		protected override NetListSeperationType Seperation => NetListSeperationType.Seperated;
		protected override Parameter CreateListItem(NetStringReader reader) => new Parameter(reader);
		protected override Parameter CreateParameter(string name, string value) => new Parameter(name, value);
	}

	[Fact]
	public void ReaderReadsTokensStringsAddressesLinesAndHttpDates()
	{
		var reader = new NetStringReader("abc-1.x=\"a \\\"b\\\"\";Basic realm;127.0.0.1:80");
		Assert.Equal("abc-1.x", reader.ReadToken());
		Assert.True(reader.Read('='));
		// Backslash escapes inside the quotes are removed, leaving the inner quote characters.
		Assert.Equal("a \"b\"", reader.ReadTokenOrQuotedString());
		Assert.True(reader.Read(';'));
		Assert.Equal("Basic realm", reader.ReadTokens());
		Assert.True(reader.Read(';'));
		// The address read stops before ':', leaving it for the next read; a non-numeric part
		// gives null.
		Assert.Equal("127.0.0.1", reader.ReadIp4Address());
		Assert.Equal(':', reader.Peek());
		Assert.Null(new NetStringReader("1.2.x.4").ReadIp4Address());

		// Both \r\n and \n end a line; true drops the empty line.
		Assert.Equal(new[] { "a", "b", "c" }, new NetStringReader("a\r\nb\n\nc").ReadAllLines(true));
		Assert.Equal(new[] { "a", "b", "", "c" }, new NetStringReader("a\r\nb\n\nc").ReadAllLines(false));

		Assert.Equal(Expected, new NetStringReader("Sun, 06 Nov 1994 08:49:37 GMT").ReadDateTimeHttp()?.ToUniversalTime());
		Assert.Equal(Expected, new NetStringReader("Sunday, 06-Nov-94 08:49:37 GMT").ReadDateTimeHttp()?.ToUniversalTime());
		Assert.Equal(Expected, new NetStringReader("Sun Nov  6 08:49:37 1994").ReadDateTimeHttp()?.ToUniversalTime());
		// Dates that do not exist, such as day 31 of November or day 0, give null instead of a
		// rolled-over value.
		Assert.Null(new NetStringReader("Sun, 31 Nov 1994 08:49:37 GMT").ReadDateTimeHttp());
		Assert.Null(new NetStringReader("Sun Nov 31 08:49:37 1994").ReadDateTimeHttp());
		Assert.Null(new NetStringReader("Sun Nov  0 08:49:37 1994").ReadDateTimeHttp());
	}

	[Fact]
	public void ZonesAreTakenByTheirLongestNameAndSubtractedFromTheLocalTime()
	{
		Assert.Equal(Expected, new NetStringReader("Sun, 06 Nov 94 08:49:37 GMT").ReadDateTimeRfc822()?.ToUniversalTime());
		// The zone offset is subtracted from the stated time: +0200 gives two hours earlier in
		// UTC, -0130 ninety minutes later, EST five hours later.
		Assert.Equal(Expected.AddHours(-2), new NetStringReader("Sun, 06 Nov 94 08:49:37 +0200").ReadDateTimeRfc822()?.ToUniversalTime());
		Assert.Equal(Expected.AddMinutes(90), new NetStringReader("Sun, 06 Nov 94 08:49:37 -0130").ReadDateTimeRfc822()?.ToUniversalTime());
		Assert.Equal(Expected.AddHours(5), new NetStringReader("Sun, 06 Nov 94 08:49:37 EST").ReadDateTimeRfc822()?.ToUniversalTime());
		Assert.Equal(Expected.AddHours(5), new NetStringReader("Sun, 06 Nov 1994 08:49:37 EST").ReadDateTimeRfc2822()?.ToUniversalTime());
		Assert.Equal(Expected.AddHours(-2), new NetStringReader("Sun, 06 Nov 1994 08:49:37 +0200").ReadDateTimeRfc1123()?.ToUniversalTime());

		var reader = new NetStringReader("UTC;");
		// The whole name UTC is consumed, so ';' comes next.
		Assert.Equal(TimeSpan.Zero, reader.ReadZone());
		Assert.Equal(';', reader.Peek());
	}

	[Fact]
	public void WriterQuotesNonTokensAndItsDatesReadBack()
	{
		var writer = new NetStringWriter();
		writer.WriteTokenOrQuotedString("abc");
		writer.Write(' ');
		writer.WriteTokenOrQuotedString("a b");
		Assert.Equal("abc \"a b\"", writer.ToString());
		writer = new NetStringWriter();
		writer.WriteTokenOrQuotedString("a \"b\" \\c");
		// Quotes and backslashes survive a write and read round trip.
		Assert.Equal("a \"b\" \\c", new NetStringReader(writer.ToString()).ReadTokenOrQuotedString());

		Assert.EndsWith(" GMT", writer.WriteDateTimeHttp(Expected));
		Assert.Equal(Expected, new NetStringReader(writer.WriteDateTimeHttp(Expected)).ReadDateTimeHttp()?.ToUniversalTime());
		Assert.Equal(Expected, new NetStringReader(writer.WriteDateTimeRfc822(Expected)).ReadDateTimeRfc822()?.ToUniversalTime());
		Assert.Equal(Expected, new NetStringReader(writer.WriteDateTimeRfc1123(Expected)).ReadDateTimeRfc1123()?.ToUniversalTime());
		Assert.Equal(Expected, new NetStringReader(writer.WriteDateTimeRfc850(Expected)).ReadDateTimeRfc850()?.ToUniversalTime());
		Assert.Equal(Expected, new NetStringReader(writer.WriteDateTimeAscTime(Expected)).ReadDateTimeAscTime()?.ToUniversalTime());
	}

	[Fact]
	public void ParametersDecodeEditEncodeAndMatch()
	{
		var parameters = new Parameters("a=1;b;c=3");
		Assert.Equal(3, parameters.Count);
		Assert.Equal("1", parameters["a"]);
		// A name without a value is a flag and reads back as "\0".
		Assert.Equal("\0", parameters["b"]);
		Assert.Null(parameters["x"]);
		// As the assertions show, the second argument replaces a missing value and, when no third
		// is given, a flag; the third argument replaces a flag.
		Assert.Equal("d", parameters["b", "d"]);
		Assert.Equal("n", parameters["b", "d", "n"]);
		Assert.Equal("d", parameters["x", "d", "n"]);
		Assert.True(parameters.GetFlag("b"));
		Assert.Equal("a=1;b;c=3", parameters.Encode());

		parameters.SetParameter("a", "2");
		parameters.SetFlag("d", true);
		parameters.Remove("c");
		// Encode keeps insertion order: a is updated in place, d is appended and c is gone.
		Assert.Equal("a=2;b;d", parameters.Encode());
		Assert.Equal(new[] { "a", "b", "d" }, parameters.Select(p => p.Name));

		// Matching ignores name case and order but needs equal values and every parameter, so a=3
		// or a missing d fails.
		Assert.True(parameters.IsMatch(new Parameters("B;A=2;d")));
		Assert.False(parameters.IsMatch(new Parameters("a=3;b;d")));
		Assert.False(parameters.IsMatch(new Parameters("a=2;b")));
	}
}
