/*
 * Checks the general extension methods against small nested fixtures: a flags enum, a Person class
 * and a Base/Outer pair. Each test feeds known input to one group, such as enum bit tests,
 * sequence aggregates, composable filters, member access by dotted path, XML conversion and
 * timestamps, and asserts exact results, including fallbacks on empty or unknown input.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using Platform.Extensions;
using Xunit;

namespace Platform.Tests;

public class ExtensionsTests
{
	[Flags]
	public enum Rights { None = 0, Read = 1, Write = 2, Execute = 4 }

	public class Person
	{
		public string Name { get; set; }
		public int? Age { get; set; }
	}

	/// <summary>
	/// Greet is private to Base, yet InvokeMethod on an Outer instance must still reach it.
	/// </summary>
	class Base
	{
		string Greet(string name) => "hello " + name;
	}

	class Outer : Base
	{
		protected int _Count = 3;
		public Person Inner { get; } = new Person();
	}

	[Fact]
	public void EnumFlagsParseTestAndCombine()
	{
		// Parsing ignores case, and a name that matches nothing yields the supplied fallback.
		Assert.Equal(Rights.Write, "write".Parse(Rights.None));
		Assert.Equal(Rights.Read, "bogus".Parse(Rights.Read));
		Assert.True((Rights.Read | Rights.Write).Has(Rights.Write));
		Assert.False((Rights.Read | Rights.Write).Has(Rights.Execute));
		// Is requires the whole value to equal the argument, unlike Has, so Read|Write is not
		// Read.
		Assert.True(Rights.Read.Is(Rights.Read));
		Assert.False((Rights.Read | Rights.Write).Is(Rights.Read));
		Assert.Equal(Rights.Read | Rights.Write, Rights.Read.Add(Rights.Write));
		Assert.Equal(Rights.Read, (Rights.Read | Rights.Write).Remove(Rights.Write));
		Assert.Equal(new[] { Rights.None, Rights.Read, Rights.Write, Rights.Execute }, EnumExtensions.GetValues<Rights>());
	}

	[Fact]
	public void SequencesGiveDefaultsDistinctJoinsAndCommonPrefixes()
	{
		// Empty input returns the fallback rather than throwing.
		Assert.Equal(5, new int[0].MinOrDefault(5));
		Assert.Equal(1, new[] { 3, 1, 2 }.MinOrDefault(5));
		Assert.Equal(3, new[] { 3, 1, 2 }.MaxOrDefault(5));
		Assert.Equal(-1, new string[0].MaxOrDefault(s => s.Length, -1));
		Assert.Equal(2, new[] { "a", "bb" }.MaxOrDefault(s => s.Length, -1));
		Assert.Equal(1, new[] { "a", "bb" }.MinOrDefault(s => s.Length, -1));
		Assert.Equal("1,2", new[] { 1, 2, 1 }.JoinDistinct(","));

		// With the flag true, case is ignored and the first string's casing is kept; with it
		// false, 'a' against 'A' ends the prefix at once.
		Assert.Equal("ap", new[] { "apple", "APRICOT" }.LongestCommonPrefix(true));
		Assert.Equal("ap", new[] { "apple", "apricot" }.LongestCommonPrefix(false));
		Assert.Equal("", new[] { "apple", "APRICOT" }.LongestCommonPrefix(false));
		Assert.Equal("ab", new[] { "abc", "ab" }.LongestCommonPrefix(false));
		Assert.Equal("", new string[0].LongestCommonPrefix(true));
	}

	[Fact]
	public void FiltersComposeAndCompile()
	{
		var items = new[] { 1, 2, 3, 4, 5, 6 };
		var even = DynamicLinqFilter.Start<int>(i => i % 2 == 0);
		var big = DynamicLinqFilter.Start<int>(i => i > 3);

		// And keeps 4 and 6, which are even and above 3; Or adds 2 and 5, which pass one test
		// each.
		Assert.Equal(new[] { 4, 6 }, items.Where(even.And(big).Compile()));
		Assert.Equal(new[] { 2, 4, 5, 6 }, items.Where(even.Or(big).Compile()));
		Assert.Equal(new[] { 2, 4, 6 }, items.Where(DynamicLinqFilter.True<int>().And(even).Compile()));
		Assert.Equal(new int[0], items.Where(DynamicLinqFilter.False<int>().And(even).Compile()));
		Assert.Equal(new[] { 4, 5, 6 }, items.Where(DynamicLinqFilter.False<int>().Or(big).Compile()));

		// the right side is evaluated only where the left side leaves the result open
		Expression<Func<string, bool>> isNull = s => s == null;
		Assert.Equal(new[] { "ab" }, new[] { "ab", null }.Where(DynamicLinqFilter.True<string>().And(s => s != null, s => s.Length > 1).Compile()));
		// Null passes the left test, so its Length is never read; "c" fails both tests and is
		// dropped.
		Assert.Equal(new[] { "ab", null }, new[] { "ab", null, "c" }.Where(isNull.Or(s => s.Length > 1).Compile()));
	}

	[Fact]
	public void ReflectionReachesMembersByPath()
	{
		var outer = new Outer();
		// The dotted path walks to Inner and sets Name on that Person.
		outer.SetPropertyValue("Inner.Name", "Ann");
		Assert.Equal("Ann", outer.Inner.Name);
		Assert.Equal("Ann", outer.GetPropertyValue("Inner.Name"));
		Assert.Equal(3, outer.GetFieldValue("_Count"));
		Assert.Equal("hello Bob", outer.InvokeMethod("Greet", "Bob"));
		Assert.Throws<MissingMemberException>(() => outer.GetPropertyValue("Inner.Missing"));
		Assert.Throws<MissingMemberException>(() => outer.GetFieldValue("_Missing"));
		Assert.Throws<MissingMemberException>(() => outer.SetPropertyValue("Missing", 1));
		Assert.Throws<MissingMethodException>(() => outer.InvokeMethod("Missing"));
	}

	[Fact]
	public void XmlConvertsValuesAndReadsObjects()
	{
		Assert.Equal(true, Extensions.XmlConvert.Convert("true", typeof(bool)));
		Assert.Equal(42, Extensions.XmlConvert.Convert("42", typeof(int?)));
		// Empty text for a nullable target becomes null.
		Assert.Null(Extensions.XmlConvert.Convert("", typeof(int?)));
		Assert.Equal(Rights.Write, Extensions.XmlConvert.Convert("Write", typeof(Rights)));
		Assert.Equal(new byte[] { 1, 2 }, Extensions.XmlConvert.Convert("AQI=", typeof(byte[])));
		Assert.Equal(new DateTimeOffset(2024, 1, 8, 10, 0, 0, TimeSpan.FromHours(2)), Extensions.XmlConvert.Convert("2024-01-08T10:00:00+02:00", typeof(DateTimeOffset)));

		// Child elements map to properties by name; the unknown Other element is skipped.
		var person = XmlReader.Create(new StringReader("<Person><Name>Ann</Name><Age>30</Age><Other>x</Other></Person>")).ReadObject<Person>();
		Assert.Equal("Ann", person.Name);
		Assert.Equal(30, person.Age);
	}

	[Fact]
	public void XmlCollectionReadsEveryIndentedItem()
	{
		var reader = XmlReader.Create(new StringReader("<People>\n  <Person>\n    <Name>Ann</Name>\n  </Person>\n  <Person>\n    <Name>Bob</Name>\n  </Person>\n</People>"));
		reader.ReadToFollowing("Person");
		// ReadToFollowing must first place the reader on a Person; both items come back despite
		// the indentation whitespace between them.
		Assert.Equal(new[] { "Ann", "Bob" }, reader.ReadCollectionAsync<Person>("Person").Select(p => p.Name));
	}

	[Fact]
	public void TimestampsRoundTripAndCompare()
	{
		var timestamp = 258m.AsTimestamp();
		// 258 is 1 × 256 + 2, written big-endian over eight bytes.
		Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 1, 2 }, timestamp);
		Assert.Equal(258m, timestamp.AsVersion());
		// A two-byte array reads back as 0, not as a partial value.
		Assert.Equal(0m, new byte[] { 1, 2 }.AsVersion());
		Assert.Equal(-1, timestamp.Compare(259m.AsTimestamp()));
		Assert.Equal(1, timestamp.Compare(257m.AsTimestamp()));
		Assert.Equal(0, timestamp.Compare(258m.AsTimestamp()));
	}

	[Fact]
	public void SimpleTypesAreValuesNotClasses()
	{
		// Primitives, string, nullables and enums count as simple; classes and arrays do not.
		Assert.True(typeof(int).IsSimpleType());
		Assert.True(typeof(string).IsSimpleType());
		Assert.True(typeof(int?).IsSimpleType());
		Assert.True(typeof(Rights).IsSimpleType());
		Assert.False(typeof(Person).IsSimpleType());
		Assert.False(typeof(Person[]).IsSimpleType());
	}
}
