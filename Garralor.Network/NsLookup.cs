/*
 * Resolves host names and addresses in four ways: synchronous and asynchronous lookups through the
 * system resolver, an A-record query sent over UDP to a named DNS server using the DnDns library,
 * and a reverse lookup from address to name. Each method turns the failures it catches into a null
 * result instead of throwing.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Permissions;
using System.Threading.Tasks;
using DnDns.Enums;
using DnDns.Query;
using DnDns.Records;

namespace Garralor.Network
{
    public static class NsLookup
    {


        /// <summary>
        /// Do a regular lookup without DNS
        /// </summary>
        public static IPAddress[] DoLookup(string hostname)
        {
            try
            {

                if (hostname.StartsWith("http://"))
                {
                    return Dns.GetHostAddresses(hostname.Replace("http://", String.Empty));
                }
                else if (hostname.StartsWith("https://"))
                {
                    return Dns.GetHostAddresses(hostname.Replace("https://", String.Empty));
                }
                return Dns.GetHostAddresses(hostname);
            }
            catch (Exception)
            {
                // Catches everything, including a null hostname, which fails at StartsWith inside
                // the try.
                return null;
            }
        }

        /// <summary>
        /// Do a regular lookup without DNS asynchronously
        /// </summary>
        [HostProtection(SecurityAction.LinkDemand, ExternalThreading = true)]
        public static async Task<IPAddress[]> DoLookupAsync(string hostname)
        {
            // Only socket and argument errors become null here; a null hostname throws at
            // StartsWith, and the returned task faults.
            try
            {
                if (hostname.StartsWith("http://"))
                {
                    return await Dns.GetHostAddressesAsync(hostname.Replace("http://", String.Empty));
                }
                else if (hostname.StartsWith("https://"))
                {
                    return await Dns.GetHostAddressesAsync(hostname.Replace("https://", String.Empty));
                }
                return await Dns.GetHostAddressesAsync(hostname);
            }
            catch (SocketException)
            {
                return null;
            }
            catch (ArgumentNullException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Do a DNS A record lookup
        /// </summary>
        public static IDnsRecord[] DoDnsLookup(string hostname, string dnsserver)
        {
            try
            {
                var dnsQueryRequest = new DnsQueryRequest();
                // Asks dnsserver for A records of class INET over UDP and returns only the answer
                // section of the response.
                var dnsQueryResponse = dnsQueryRequest.Resolve(dnsserver, hostname, NsType.A, NsClass.INET,
                                                               ProtocolType.Udp);
                return dnsQueryResponse.Answers;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Do a reverse lookup from IP address to host
        /// </summary>
        public static string DoReverseLookup(IPAddress ip)
        {
            try
            {
                // Only the primary host name is returned; the aliases and addresses in the entry
                // are ignored.
                var hostEntry = Dns.GetHostEntry(ip);
                return hostEntry.HostName;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
