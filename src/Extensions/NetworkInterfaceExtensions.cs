/*
 * Queries local network interfaces: collecting their addresses, finding the interface or physical
 * address that owns an IP address, picking a bindable address by interface name and family,
 * testing subnet membership, and guessing whether an adapter is a physical wired one. Lookups by
 * address scan every interface's unicast list on each call, and GetIpAddress relies on
 * IsValidForBinding from the IP address extensions to filter candidates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Platform.Extensions;

namespace Platform.Extensions
{
    public static class NetworkInterfaceExtensions
    {
        public static IEnumerable<IPAddress> GetAllIpAddresses(this IEnumerable<NetworkInterface> nics)
        {
            // ToArray materializes the result, so the interfaces are queried once, at call time.
            return nics.SelectMany(n => n.GetAllIpAddresses())
                .ToArray();
        }

        public static IEnumerable<IPAddress> GetAllIpAddresses(this NetworkInterface nic)
        {
            var addrs = new List<IPAddress>();
            // Addresses are collected in the order unicast, then anycast, then multicast, and
            // duplicates are kept.
            addrs.AddRange(nic.GetIPProperties()
                .UnicastAddresses.ToArray()
                .Select(t => t.Address));
            addrs.AddRange(nic.GetIPProperties()
                .AnycastAddresses.ToArray()
                .Select(t => t.Address));
            addrs.AddRange(nic.GetIPProperties()
                .MulticastAddresses.ToArray()
                .Select(t => t.Address));
            return addrs.ToArray();
        }


        public static IEnumerable<UnicastIPAddressInformation> GetUnicastAddresses(
            this IEnumerable<NetworkInterface> nics)
        {
            // The result is lazy, so the interfaces are queried again each time it is enumerated.
            return nics.SelectMany(n => n.GetIPProperties()
                .UnicastAddresses);
        }

        public static PhysicalAddress GetPhysicalAddress(this IPAddress address)
        {
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (var unicast in nic.GetIPProperties()
                    .UnicastAddresses)
                {
                    // Returns the physical address of the first interface whose unicast list
                    // contains the address. The method returns null when no interface has it.
                    if ((unicast.Address.AddressFamily == address.AddressFamily) && unicast.Address.Equals(address))
                    {
                        return nic.GetPhysicalAddress();
                    }
                }
            }

            return null;
        }


        public static NetworkInterface GetInterface(this IPAddress address)
        {
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (var unicast in nic.GetIPProperties()
                    .UnicastAddresses)
                {
                    // Uses the same search as GetPhysicalAddress, but returns the interface
                    // itself.
                    if ((unicast.Address.AddressFamily == address.AddressFamily) && unicast.Address.Equals(address))
                    {
                        return nic;
                    }
                }
            }

            return null;
        }


        public static IPAddress GetIpAddress(
            this IEnumerable<NetworkInterface> nics,
            string name,
            AddressFamily? family)
        {
            // Get interface
            var nic = nics.FirstOrDefault(n => n.Name == name);
            if (nic == null)
            {
                return IPAddress.None;
            }

            // Get address
            var address = nic.GetIPProperties()
                .UnicastAddresses.Select(a => a.Address)
                .Where(a => !family.HasValue || (a.AddressFamily == family.Value))
                .FirstOrDefault(a => a.IsValidForBinding());
            if (address == null)
            {
                return IPAddress.None;
            }

            // Done
            return address;
        }


        public static bool IsAddressWithinSubnet(this UnicastIPAddressInformation network, IPAddress address)
        {
            if (address.AddressFamily != network.Address.AddressFamily)
            {
                return false;
            }

            byte[] subnet = null;
            var ip = address.GetAddressBytes();
            var addr = network.Address.GetAddressBytes();
            if (address.AddressFamily == AddressFamily.InterNetwork)
            {
                subnet = network.IPv4Mask.GetAddressBytes();
            }

            if (address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                subnet = new byte[16]
                {
                    0xff, 0xff, 0xff, 0xff,
                    0xff, 0xff, 0xff, 0xff,
                    0x00, 0x00, 0x00, 0x00,
                    0x00, 0x00, 0x00, 0x00,
                };
            }

            // Families other than IPv4 and IPv6 get no mask and so are never in the subnet.
            if (subnet == null)
            {
                return false;
            }

            for (var i = 0; i < ip.Length; i++)
            {
                if ((addr[i] & subnet[i]) != (ip[i] & subnet[i]))
                {
                    return false;
                }
            }

            return true;
        }

        // Uses heuristic to determine most likely interface
        public static bool IsEnabledAndWired(this NetworkInterface nic)
        {
            // Requires the Up status, a type other than loopback or tunnel, no "virtual" in the
            // name or description (ignoring case), and a description that is not the named
            // loopback adapter. Nothing checks the media type, so wireless adapters pass.
            return ((nic.OperationalStatus == OperationalStatus.Up)
                    && (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    && (nic.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                    && (nic.Description.IndexOf("virtual", System.StringComparison.OrdinalIgnoreCase) < 0)
                    && (nic.Name.IndexOf("virtual", System.StringComparison.OrdinalIgnoreCase) < 0)
                    && (!nic.Description.Equals("Microsoft Loopback Adapter", System.StringComparison.OrdinalIgnoreCase)));
        }
    }
}
