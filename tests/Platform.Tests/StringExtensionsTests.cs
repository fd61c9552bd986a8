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
		Assert.Null("2147483648".ToInt32(10));
		Assert.Equal(-1, "x".ToInt32(10, -1).Value);
		Assert.Equal(7, "7".ToInt32(10, -1).Value);
		Assert.Equal((byte)255, "255".ToByte(10));
		Assert.Null("256".ToByte(10));
		Assert.Equal((ushort)0xfe80, "fe80".ToUInt16(16));
		Assert.Null("10000".ToUInt16(16));
	}
}
