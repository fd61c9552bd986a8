/*
 * Adds timed SendTo and ReceiveFrom overloads that first wait for the socket to become writable or
 * readable, then make the plain blocking call.
 */
using System.Net;
using System.Net.Sockets;

namespace Platform.Extensions;

public static class SocketExtensions
{
	public static int SendTo(this Socket socket, byte[] buffer, int offset, int size, SocketFlags flags, EndPoint endpoint, int timeout)
	{
		if (timeout != -1)
		{
			// The timeout is in milliseconds and Poll takes microseconds, so 500 becomes 500000; a
			// timeout of -1 skips the wait and blocks inside the call.
			if (!socket.Poll(timeout * 1000, SelectMode.SelectWrite))
				throw new System.TimeoutException("Timeout sending socket data");
		}
		return socket.SendTo(buffer, offset, size, flags, endpoint);
	}

	public static int ReceiveFrom(this Socket socket, byte[] buffer, int offset, int size, SocketFlags flags, ref EndPoint endpoint, int timeout)
	{
		if (timeout != -1)
		{
			if (!socket.Poll(timeout * 1000, SelectMode.SelectRead))
				throw new System.TimeoutException("Timeout receiving socket data");
		}
		return socket.ReceiveFrom(buffer, offset, size, flags, ref endpoint);
	}
}
