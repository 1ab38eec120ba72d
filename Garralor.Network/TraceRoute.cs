/*
 * Traces the route to a host by pinging its first resolved address with TTL 1 up to 30, one 1000
 * ms probe per step. It collects the addresses of routers that report TTL expiry, ending with the
 * target itself on success.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;

namespace Garralor.Network
{
    public static class TraceRoute
    {
        /// <summary>
        /// get the trace route to an address
        /// </summary>
        /// <param name="ipAddressOrHostName"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static IEnumerable<IPAddress> GetTraceRoute(String ipAddressOrHostName, byte[] buffer)
        {
            try
            {
                // Only the first resolved address is traced; a lookup failure, like any other
                // exception, makes the method return null.
                IPAddress ipAddress = Dns.GetHostEntry(ipAddressOrHostName).AddressList[0];
                var hops = new List<IPAddress>();
                using (var pingTracer = new Ping())
                {
                    var options = new PingOptions();
                    options.DontFragment = true;
                    options.Ttl = 1;
                    for (int iCounter = 1; iCounter < 31; iCounter++)
                    {
                        var reply = pingTracer.Send(ipAddress, 1000, buffer, options);
                        if (reply != null && reply.Status == IPStatus.Success)
                        {
                            hops.Add(reply.Address);
                            break;
                        }
                        // Hops that time out add nothing, so the list can be shorter than the hop
                        // count; for example, with the second of three hops silent, the result
                        // holds router 1 and then the target.
                        if (reply != null && reply.Status == IPStatus.TtlExpired)
                        {
                            hops.Add(reply.Address);
                        }
                        options.Ttl++;
                    }
                }
                return hops;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
