/*
 * Checks the address, interface, physical-address and socket extensions. Parsing tests pass a
 * fallback to see what invalid text returns, the interface test runs against the loopback adapter,
 * and the socket test sends one UDP datagram between two local sockets with a time limit.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Platform.Extensions;
using Xunit;

namespace Platform.Tests;

public class NetworkTests
{
	[Fact]
	public void AddressesAndEndPointsParseAndClassify()
	{
		Assert.Equal(IPAddress.Parse("1.2.3.4"), "1.2.3.4".ToIPAddress());
		Assert.Equal(IPAddress.IPv6Loopback, "::1".ToIPAddress());
		Assert.Equal(IPAddress.Parse("fe80::1:2"), "fe80::1:2".ToIPAddress());
		Assert.Equal(IPAddress.Parse("::ffff:1.2.3.4"), "::ffff:1.2.3.4".ToIPAddress());
		// Failures return the given fallback: an octet above 255, a non-hex group, nine groups.
		Assert.Equal(IPAddress.None, "1.2.3.256".ToIPAddress(IPAddress.None));
		Assert.Equal(IPAddress.None, "fe80::x".ToIPAddress(IPAddress.None));
		Assert.Equal(IPAddress.None, "1:2:3:4:5:6:7:8:9".ToIPAddress(IPAddress.None));

		Assert.Equal(new IPEndPoint(IPAddress.Parse("1.2.3.4"), 80), "1.2.3.4:80".ToIPEndPoint());
		// Text without a port gives null unless a fallback is passed, whose port then joins the
		// parsed address.
		Assert.Equal(new IPEndPoint(IPAddress.Parse("1.2.3.4"), 21), "1.2.3.4".ToIPEndPoint(new IPEndPoint(IPAddress.Any, 21)));
		Assert.Null("1.2.3.4".ToIPEndPoint());

		Assert.True(IPAddress.Parse("224.0.0.1").IsMulticast());
		Assert.True(IPAddress.Parse("ff02::1").IsMulticast());
		Assert.False(IPAddress.Parse("1.2.3.4").IsMulticast());
		Assert.True(IPAddress.Parse("1.2.3.4").IsUnicast());
		Assert.False(IPAddress.Parse("224.0.0.1").IsUnicast());
		// Broadcast and the IPv6 any address are not unicast, and neither loopback address is
		// valid for binding.
		Assert.False(IPAddress.Broadcast.IsUnicast());
		Assert.False(IPAddress.IPv6Any.IsUnicast());
		Assert.True(IPAddress.Parse("1.2.3.4").IsValidForBinding());
		Assert.False(IPAddress.Loopback.IsValidForBinding());
		Assert.False(IPAddress.IPv6Loopback.IsValidForBinding());
	}

	[Fact]
	public void LoopbackInterfaceIsFoundAndDescribed()
	{
		var nic = IPAddress.Loopback.GetInterface();
		Assert.Equal(NetworkInterfaceType.Loopback, nic.NetworkInterfaceType);
		// The loopback adapter does not count as enabled and wired.
		Assert.False(nic.IsEnabledAndWired());
		Assert.Equal(nic.GetPhysicalAddress(), IPAddress.Loopback.GetPhysicalAddress());

		var unicast = new[] { nic }.GetUnicastAddresses().Single(u => u.Address.Equals(IPAddress.Loopback));
		Assert.True(unicast.IsAddressWithinSubnet(IPAddress.Parse("127.1.2.3")));
		Assert.False(unicast.IsAddressWithinSubnet(IPAddress.Parse("128.0.0.1")));
		// An IPv6 address is outside an IPv4 subnet.
		Assert.False(unicast.IsAddressWithinSubnet(IPAddress.IPv6Loopback));

		// loopback is not valid for binding, and an unknown name has no address
		Assert.Equal(IPAddress.None, new[] { nic }.GetIpAddress(nic.Name, AddressFamily.InterNetwork));
		Assert.Equal(IPAddress.None, new[] { nic }.GetIpAddress("no such interface", null));
	}

	[Fact]
	public void PhysicalAddressesParseAndFormat()
	{
		var address = "00-1A-2b-3C-4d-5E".ToPhysicalAddress();
		// The letter sets the case of the hex digits and the character after it, if any, the
		// separator; an unknown letter such as Y throws.
		Assert.Equal("00:1A:2B:3C:4D:5E", address.ToString("X:", null));
		Assert.Equal("00-1a-2b-3c-4d-5e", address.ToString("x-", null));
		Assert.Equal("001A2B3C4D5E", address.ToString("X", null));
		Assert.Throws<ArgumentException>(() => address.ToString("Y", null));
		// Too few bytes give the fallback instance itself.
		Assert.Same(PhysicalAddressExtensions.None, "00-1A".ToPhysicalAddress(PhysicalAddressExtensions.None));
	}

	[Fact]
	public void SocketSendsAndReceivesWithinTheTimeOut()
	{
		using var receiver = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
		using var sender = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
		// Port 0 lets the system pick a free port, read back through LocalEndPoint.
		receiver.Bind(new IPEndPoint(IPAddress.Loopback, 0));

		Assert.Equal(3, sender.SendTo(new byte[] { 1, 2, 3 }, 0, 3, SocketFlags.None, receiver.LocalEndPoint, 1000));
		var buffer = new byte[8];
		EndPoint from = new IPEndPoint(IPAddress.Any, 0);
		Assert.Equal(3, receiver.ReceiveFrom(buffer, 0, buffer.Length, SocketFlags.None, ref from, 1000));
		Assert.Equal(new byte[] { 1, 2, 3 }, buffer.Take(3));
		// No second datagram arrives, so the short limit expires and TimeoutException is thrown.
		Assert.Throws<TimeoutException>(() => receiver.ReceiveFrom(buffer, 0, buffer.Length, SocketFlags.None, ref from, 50));
	}
}
