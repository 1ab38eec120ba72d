/*
 * Inspects the machine's network adapters through System.Net.NetworkInformation: it picks an
 * active adapter, reads its IPv4 address, gateway, masks and DNS servers, and judges whether
 * addresses and connectivity look usable. Most methods take a NetworkInterface, which the caller
 * usually gets from GetMyInterface, GetEthernetAdapters or GetWifiAdapters. The address checks
 * share one rule: loopback is rejected, and any address whose text begins with "169" is treated as
 * link-local. GetDefaultGatewayMac combines WhatsMyGateway with the text output of "arp -a", run
 * through cmd, to find the gateway's hardware address. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Garralor.Network
{
    public static class Localhost
    {
       

        /// <summary>
        /// a LAN addresses and is not byte 169
        /// </summary>
        public static bool IsIpValid(NetworkInterface ni)
        {
            // Only the first IPv4 non-loopback unicast address is examined, because the loop body
            // returns on its first pass; later addresses on the adapter never affect the result.
            foreach (var uniCast in ni.GetIPProperties().UnicastAddresses.Where(uniCast => !IPAddress.IsLoopback(uniCast.Address) && !(uniCast.Address.AddressFamily == AddressFamily.InterNetworkV6)))
            {
                //filter out Link-Local addresses
                if (uniCast.Address.ToString().StartsWith("169"))
                {
                    return false;
                }

                return uniCast.Address != null;
            }
            // Reached when the adapter has no IPv4 non-loopback unicast address, for example one
            // that carries only ::1 and IPv6 addresses.
            return false;
        }


        public static bool IsIpValid(IPAddress ip)
        {
            if (IPAddress.IsLoopback(ip))
            {
                return false;
            }
            // The test is on the text form, so any address starting with 169 is rejected, not only
            // those in 169.254.x.x.
            if (ip.ToString().StartsWith("169"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// you can use this by itself to verify your network interface
        /// </summary>
        public static IPAddress WhatsMyIp(NetworkInterface ni)
        {
            try
            {
                // Returns the first IPv4 non-loopback unicast address in the order the adapter
                // reports them, or null if there is none; unlike IsIpValid, it keeps addresses
                // that begin with 169.
                return (
                       from uniCast in ni.GetIPProperties().UnicastAddresses
                       where !IPAddress.IsLoopback(uniCast.Address) && !(uniCast.Address.AddressFamily == AddressFamily.InterNetworkV6)
                       select uniCast.Address).FirstOrDefault();
            }
            catch (Exception)
            {
                // Any failure while reading the adapter's properties is reported as null, the same
                // result as having no address.
                return null;
            }
        }

        /// <summary>
        ///     returns default gateway
        /// </summary>
        public static IPAddress WhatsMyGateway(NetworkInterface ni)
        {
            try
            {
                // Uses the same filter as WhatsMyIp but over the gateway list, so an adapter with
                // only an IPv6 gateway yields null.
                return (
                       from gatewayAddr in ni.GetIPProperties().GatewayAddresses
                       where !IPAddress.IsLoopback(gatewayAddr.Address) && !(gatewayAddr.Address.AddressFamily == AddressFamily.InterNetworkV6)
                       select gatewayAddr.Address).FirstOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        ///     returns default USUALLY this is 255.255.255.0
        /// </summary>
        public static IPAddress WhatsMySubnetMask(NetworkInterface ni)
        {
            return (
                   from uipai in ni.GetIPProperties().UnicastAddresses
                   where uipai.IPv4Mask.ToString() != "0.0.0.0"
                   select uipai.IPv4Mask).FirstOrDefault();
        }

        public static List<IPAddress> WhatsMySubnetMaskList(NetworkInterface ni)
        {
            // Returns one mask per unicast address, in the same order and with no filtering, so
            // zero masks are included and the list lines up index for index with UnicastAddresses.
            return (from uipai in ni.GetIPProperties().UnicastAddresses
                    select uipai.IPv4Mask).ToList();
        }

        /// <summary>
        /// returns default routers/servers
        /// </summary>
        public static List<IPAddress> WhatsMyDnsServers(NetworkInterface ni)
        {
            // Only IPv6 servers are dropped, so the list is empty when the adapter has no IPv4 DNS
            // server.
            return (from ip in ni.GetIPProperties().DnsAddresses
                    where ip.AddressFamily != AddressFamily.InterNetworkV6
                    select ip).ToList();
        }

        /// <summary>
        ///     is there a probable connection
        /// </summary>
        public static bool IsNetworkConnected()
        {
            // Candidates are adapters that are Up and typed Ethernet or Wireless80211;
            // GigabitEthernet adapters, which GetEthernetAdapters does include, are not considered
            // here.
            var nis = (from adapter in NetworkInterface.GetAllNetworkInterfaces()
                       where
                           adapter.OperationalStatus == OperationalStatus.Up &&
                           (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                            adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                       select adapter).ToList();

            // Each adapter is paired with each of its gateways and kept once for every gateway
            // whose text does not start with "169", so an adapter can appear more than once; only
            // whether the list is non-empty matters.
            var adaptersWithGateway = (from ra in nis
                               where ra.GetIPProperties().GatewayAddresses.Count > 0
                               from gatewayAddr in ra.GetIPProperties().GatewayAddresses
                               select new { ra, gatewayAddr })
                               .Where(b => !b.gatewayAddr.Address.ToString().StartsWith("169"))
                               .Select(b => b.ra)
                               .ToList();

            return adaptersWithGateway.Count > 0;
        }

        /// <summary>
        /// is media connected
        /// </summary>
        public static bool IsMediaConnected(NetworkInterface ni)
        {
            try
            {

                // Every status other than Down counts as connected, including Up, Dormant, Testing
                // and Unknown.
                return ni.OperationalStatus != OperationalStatus.Down;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        ///     get the ethernet adapters
        /// </summary>
        public static List<NetworkInterface> GetEthernetAdapters()
        {
            return ((from adapter in NetworkInterface.GetAllNetworkInterfaces()
                     where adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                        adapter.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet
                     select adapter)
                .ToList());
        }

        /// <summary>
        ///     get the wifi adapters
        /// </summary>
        public static List<NetworkInterface> GetWifiAdapters()
        {
            return ((from adapter in NetworkInterface.GetAllNetworkInterfaces()
                     where adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                     select adapter)
                .ToList());
        }

        /// <summary>
        ///     get my interface
        /// </summary>
        public static NetworkInterface GetMyInterface()
        {
            // Applies the same Up plus Ethernet or Wireless80211 filter as IsNetworkConnected.
            var nis = (from adapter in NetworkInterface.GetAllNetworkInterfaces()
                       where
                           adapter.OperationalStatus == OperationalStatus.Up &&
                           (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                            adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                       select adapter).ToList();

            // Drops adapters that have no gateway or whose name contains any of the listed
            // substrings; the name test is case-sensitive.
            var physicalAdapters = (from ra in nis
                         where ra.GetIPProperties().GatewayAddresses.Count > 0 &&
                         !ra.Name.Contains("VMware") &&
                         !ra.Name.Contains("Hyper-V") &&
                         !ra.Name.Contains("Virtual") &&
                         !ra.Name.Contains("TAP") &&
                         !ra.Name.Contains("Bluetooth") &&
                         !ra.Name.Contains("vEthernet")
                         select ra).ToList();

            if (physicalAdapters.Count > 0)
            {
                // Returns the first remaining adapter in GetAllNetworkInterfaces order, with no
                // further ranking.
                return physicalAdapters[0];

            }

            return null;

        }


        /// <summary>
        /// get the mac address for the default gateway
        /// </summary>
        public static string GetDefaultGatewayMac(NetworkInterface ni)
        {
            // Matches a whole field made of six two-digit hex pairs joined by hyphens, the form
            // arp -a prints.
            var rex = new Regex("^([0-9a-fA-F][0-9a-fA-F]-){5}([0-9a-fA-F][0-9a-fA-F])$");
            var gateway = WhatsMyGateway(ni);
            // The ARP command runs even when the gateway lookup returned null, because it comes
            // before the check below.
            var arp = GetArp();

            if (gateway == null)
            {
                return null;
            }

            using (var reader = new StringReader(arp))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // A line is selected by a substring match against the gateway's text form.
                    if (line.Contains(gateway.ToString()))
                    {
                        //55-20-22-34-53-AA      10.5.4.3
                        var fields = line.Split(' ');
                        // Splitting on single spaces leaves many empty fields between columns;
                        // these simply fail the regex.
                        foreach (var field in fields)
                        {
                            if (rex.Match(field).Success)
                            {
                                // Returns the first MAC-shaped field on the first matching line,
                                // with hyphens turned into colons.
                                return field.Replace("-", ":");
                            }
                        }
                    }
                }
            }
            // Null when no line mentions the gateway, or when no matching line carries a
            // MAC-shaped field.
            return null;

        }
        /// <summary>
        /// get the ARP string from the arp cache
        /// </summary>
        private static string GetArp()
        {
            return ExecuteCommandSync("arp -a");
        }

        /// <summary>
        /// execute the ARP table command and store it in a string
        /// </summary>
        private static string ExecuteCommandSync(object command)
        {
            try
            {
                // Runs the command through cmd /c with standard output redirected, which requires
                // UseShellExecute to be false; no window is shown.
                var procStartInfo = new ProcessStartInfo("cmd", "/c " + command)
                                        {
                                            RedirectStandardOutput = true, UseShellExecute = false, CreateNoWindow = true
                                        };

                var proc = new Process {StartInfo = procStartInfo};
                proc.Start();
                // Blocks until the process closes its output stream, then returns all of it as one
                // string.
                return proc.StandardOutput.ReadToEnd();
            }
            catch (Exception ex)
            {
                // On failure, the exception message is returned as if it were the command output.
                return ex.Message;
            }
        }
    }
}
