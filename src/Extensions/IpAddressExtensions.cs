/*
 * Parses IPv4 and IPv6 text into IPAddress without throwing, returning a caller default on
 * failure, and classifies addresses as multicast, unicast or usable for binding. ToIPAddress
 * dispatches on the characters present to the private ToIP6 or ToIP4. These return null for
 * rejected text, and ToIP6 passes a trailing dotted part to ToIP4. The classifiers read the
 * address family and compare against the well-known IPAddress constants.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Platform.Extensions
{
    public static class IPAddressExtensions
    {
        private static byte[] ToIP4(this string source)
        {
            var tokens = source.Split('.');
            if (tokens.Length != 4)
            {
                return null;
            }

            var a = tokens[0].ToByte(10);
            var b = tokens[1].ToByte(10);
            var c = tokens[2].ToByte(10);
            var d = tokens[3].ToByte(10);
            if (a == null || b == null || c == null || d == null)
            {
                return null;
            }

            return new[]
            {
                a.Value,
                b.Value,
                c.Value,
                d.Value
            };
        }

        /// <summary>
        /// Fills a 16-byte array using j as the write position and l as the byte limit. e is the
        /// number of colon tokens still treated as 16-bit groups.
        /// </summary>
        private static byte[] ToIP6(this string source)
        {
            var tokens = source.Split(':');
            var b = new byte[16];
            var e = tokens.Length;
            var j = 0;
            var l = 16;
            var i = 0;
            // An embedded dotted IPv4 tail fills the last four bytes, so the group limit drops to
            // 12 bytes and that token is excluded from e.
            if (tokens[e - 1].Contains('.'))
            {
                var ip4 = ToIP4(tokens[e - 1]);
                if (ip4 == null)
                {
                    return null;
                }

                System.Array.Copy(ip4, 0, b, 12, 4);
                l -= 4;
                e--;
            }

            while (i < e)
            {
                // An empty token marks the "::" gap: zeros are written until the remaining tokens,
                // at two bytes each, exactly fill up to l. For "1::2" the tokens are ["1", "",
                // "2"]. "1" writes bytes 0–1, the gap fills up to j = 16 - 2*(3-1-1) = 14, and "2"
                // writes bytes 14–15, so j = 16 = l.
                if (tokens[i].Length == 0)
                {
                    while (j < l - (2*(e - i - 1)))
                    {
                        b[j++] = 0;
                    }
                }
                else
                {
                    var x = tokens[i].ToUInt16(16);
                    // A group that fails to parse as hex, or one that would start at or beyond l,
                    // rejects the text. This catches strings with too many groups.
                    if (x == null || j >= l)
                    {
                        return null;
                    }

                    b[j++] = (byte) (x.Value >> 8);
                    b[j++] = (byte) (x.Value & 0xff);
                }

                i++;
            }

            // Check all groups given
            return j == l ? b : null;
        }

        public static IPAddress ToIPAddress(this string source)
        {
            return ToIPAddress(source, null);
        }

        /// <summary>
        /// Null or empty text returns the fallback. Colons are tested before dots so that an IPv6
        /// address with a dotted IPv4 tail goes to ToIP6. Text with neither, such as a host name,
        /// also returns the fallback.
        /// </summary>
        public static IPAddress ToIPAddress(this string source, IPAddress address)
        {
            // Check if no address
            if (source == null || source.Length == 0)
            {
                return address;
            }

            // Check if possibly ipv6
            if (source.Contains(':'))
            {
                var bytes = ToIP6(source);
                if (bytes == null)
                {
                    return address;
                }

                return new IPAddress(bytes);
            }

            // Check if possibly ipv4
            if (source.Contains('.'))
            {
                var bytes = ToIP4(source);
                if (bytes == null)
                {
                    return address;
                }

                return new IPAddress(bytes);
            }

            // Not an ip address
            return address;
        }


        public static bool IsMulticast(this IPAddress address)
        {
            if (address == null)
            {
                return false;
            }

            // IPv6 multicast 
            if (address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                return (address.GetAddressBytes()[0] == 0xff);
            }

            // IPv4 multicast
            return ((address.AddressFamily == AddressFamily.InterNetwork)
                    && (address.GetAddressBytes()[0] >= 224)
                    && (address.GetAddressBytes()[0] <= 239));
        }


        /// <summary>
        /// Rejects null, multicast, the unspecified addresses, and for IPv4 also broadcast and
        /// None. Loopback counts as unicast here, unlike in IsValidForBinding.
        /// </summary>
        public static bool IsUnicast(this IPAddress address)
        {
            if (address == null)
            {
                return false;
            }

            // Skip multicast
            if (address.IsMulticast())
            {
                return false;
            }

            // IPv6 unicast
            if (address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                if (address.Equals(IPAddress.IPv6Any))
                {
                    return false;
                }

                if (address.Equals(IPAddress.IPv6None))
                {
                    return false;
                }

                return true;
            }

            // IPv4 unicast
            if (address.AddressFamily == AddressFamily.InterNetwork)
            {
                if (address.Equals(IPAddress.Any))
                {
                    return false;
                }

                if (address.Equals(IPAddress.Broadcast))
                {
                    return false;
                }

                if (address.Equals(IPAddress.None))
                {
                    return false;
                }

                return true;
            }

            // Not IPv4 or IPv6
            return false;
        }


        /// <summary>
        /// Applies the same exclusions as IsUnicast except the multicast check, and additionally
        /// rejects loopback. Families other than IPv4 and IPv6 give false.
        /// </summary>
        public static bool IsValidForBinding(this IPAddress address)
        {
            if (address == null)
            {
                return false;
            }

            if (address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                if (address.Equals(IPAddress.IPv6Any))
                {
                    return false;
                }

                if (address.Equals(IPAddress.IPv6Loopback))
                {
                    return false;
                }

                if (address.Equals(IPAddress.IPv6None))
                {
                    return false;
                }

                return true;
            }

            if (address.AddressFamily == AddressFamily.InterNetwork)
            {
                if (address.Equals(IPAddress.Any))
                {
                    return false;
                }

                if (address.Equals(IPAddress.Broadcast))
                {
                    return false;
                }

                if (address.Equals(IPAddress.Loopback))
                {
                    return false;
                }

                if (address.Equals(IPAddress.None))
                {
                    return false;
                }

                return true;
            }

            return false;
        }
    }
}
