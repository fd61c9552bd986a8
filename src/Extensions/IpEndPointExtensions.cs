/*
 * Parses "address" or "address:port" into an IPEndPoint, returning the given endpoint whenever any
 * part fails. Splitting on ':' means text with more than one colon, such as bare IPv6, yields more
 * than two tokens and falls back.
 */
using System.Net;
using Platform.Extensions;

namespace Platform.Extensions
{
    public static class IPEndPointExtensions
    {
        public static IPEndPoint ToIPEndPoint(this string source)
        {
            return ToIPEndPoint(source, null);
        }

        public static IPEndPoint ToIPEndPoint(this string source, IPEndPoint endpoint)
        {
            // Check if contains anything
            if (source == null || source.Length == 0)
            {
                return endpoint;
            }

            // Split string
            var tokens = source.Split(':');
            if (tokens.Length < 1 || tokens.Length > 2)
            {
                return endpoint;
            }

            // Get address
            var address = tokens[0].Trim().ToIPAddress();
            if (address == null)
            {
                return endpoint;
            }

            // Check if port is specified
            int? port = endpoint?.Port;
            if (tokens.Length == 2)
            {
                port = tokens[1].Trim().ToInt32(10);
            }

            // A port above IPEndPoint.MaxPort (65535) falls back.
            if (port == null || port > IPEndPoint.MaxPort)
            {
                return endpoint;
            }

            // Done
            return new IPEndPoint(address, port.Value);
        }
    }
}
