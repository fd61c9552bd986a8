using System;
using System.Text;
using System.Net.NetworkInformation;
using System.Linq;

namespace Platform.Extensions;

/// <summary>
/// an extension to the System.Net.NetworkInforamtion.PhyscialAddress class
/// That adds a number of commonly used method to deal with physical address
/// </summary>
public static class PhysicalAddressExtensions
{
	/// <summary>
	/// Shared instances; compare against them with Equals, which compares the address bytes.
	/// </summary>
	private static PhysicalAddress _Broadcast = new PhysicalAddress( new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF } );
	private static PhysicalAddress _None = new PhysicalAddress( new byte[] { 0, 0, 0, 0, 0, 0 } );

	/// <summary>
	/// The address that send a broadcast packet to all machines on the network
	/// </summary>
	public static PhysicalAddress Broadcast => _Broadcast;

	/// <summary>
	/// The address that indicates no physical address, a null mac address
	/// </summary>
	public static PhysicalAddress None => _None;

	/// <summary>
	/// Provides a formatting extension to the Physical Address Class
	/// </summary>
	/// <param name="address">the addess to be formatted</param>
	/// <param name="format">
	/// The formatting can end in either a X or x,
	/// any other characters indicates that one or more another character should be used to separate each byte
	/// </param>
	/// <param name="provider">an optional provider of a custom formatter used instead of the built in formatting</param>
	public static string ToString(this PhysicalAddress address, string format, IFormatProvider provider)
	{
		// Order matters: a null address gives null and an empty format gives the plain
		// twelve-digit form before any custom formatter is asked.
		if (address == null) return null;
		if (string.IsNullOrEmpty(format)) return address.ToString();
		if (provider?.GetFormat(typeof(ICustomFormatter)) is ICustomFormatter formatter)
			// Use the Custom Formatter provider if provided
			return formatter.Format(format, address, null);
		// Only the first two format characters count: the case of the X picks upper or lower hex,
		// and a second character separates bytes. "x:" gives "0a:1b:2c:3d:4e:5f" and "X" gives
		// "0A1B2C3D4E5F".
		if (format.ToUpper().StartsWith("X")) {
			// If starting with x or X then use none standard formatting

			// Create a string builder to build the formatted string
			var s = new StringBuilder();
			// Foreach of the byte in the address
			foreach (var b in address.GetAddressBytes())
			{
				// If this is not the first byte
				if (s.Length > 0 && format.Length > 1)
					// then append the separator
					s.Append(format[1]);
				// Add the formatted HEX value
				var value = $"{b:X2}";
				s.AppendFormat( format[0] == 'X' ? value.ToUpper() : value.ToLower() );
			}
			// Return the formatted string
			return s.ToString();
		}

		// Any other non-empty format throws rather than falling back to the plain form.
		throw new ArgumentException("Invalid formatting string");
	}

	/// <summary>
	/// Trys to parse the source as a HEX string into a physical address
	/// </summary>
	/// <returns>the physical address or null if cannot parse</returns>
	public static PhysicalAddress ToPhysicalAddress(this string source) => ToPhysicalAddress(source, null);


	/// <summary>
	/// Trys to parse the source as a HEX string into a physical address
	/// </summary>
	/// <returns>the Physical address or the subtitue if this cannot be parsed</returns>
	public static PhysicalAddress ToPhysicalAddress(this string source, PhysicalAddress  address)
	{
		// Separators and other non-hex characters are dropped after upper-casing, so "0a-1B:2c
		// 3D.4e5f" parses as 0A 1B 2C 3D 4E 5F. Anything that leaves other than exactly twelve hex
		// digits returns the substitute.
		if (source == null || source.Length == 0) return address;
		// Strip the string to only store digits and the A-F characters
		var s = new string(source.ToUpper().ToCharArray().Where(c => char.IsDigit(c) || (c >= 'A' && c <= 'F')).ToArray());
		// Check the length of the resulting string
		if (s.Length != 12)
			// Return the orginal address
			return address;
		// Create the resulting physical address and return it
		return new PhysicalAddress(
			new []{
				s.Substring(0,2).ToByte(16).Value,
				s.Substring(2,2).ToByte(16).Value,
				s.Substring(4,2).ToByte(16).Value,
				s.Substring(6,2).ToByte(16).Value,
				s.Substring(8,2).ToByte(16).Value,
				s.Substring(10,2).ToByte(16).Value
			} );
	}
}
