using System;
using System.Linq;

namespace Platform.Extensions;

/// <summary>
/// An extension class that provides the Timestamp extension methods
/// </summary>
public static class TimestampExtensions
{
	/// <summary>
	/// Returns the version number from the timestamp
	/// </summary>
	public static decimal AsVersion(this byte[] source)
	{
		// Null or any length other than 8 yields 0, which Compare treats as the lowest version.
		if (source == null || source.Length != 8)
			return 0;
		// The bytes are most significant first; reversing lets BitConverter read them on a
		// little-endian machine.
		return new (BitConverter.ToUInt64(source.Reverse().ToArray(), 0));
	}

	/// <summary>
	/// Returns a timestamp from the version number
	/// </summary>
	public static byte[] AsTimestamp(this decimal version)
	{
		// Any fraction is dropped; negative values throw OverflowException.
		var timestamp = BitConverter.GetBytes((ulong)version);
		Array.Reverse(timestamp);
		return timestamp;
	}

	/// <summary>
	/// Compares the two timestamps
	/// </summary>
	public static int Compare(this byte[] b1, byte[] b2)
	{
		var a = b1.AsVersion();
		var b = b2.AsVersion();
		if (a < b) return -1;
		if (b < a) return 1;
		return 0;
	}
}
