/*
 * Prints a one-shot network status to the console as label: value lines, with a null value shown
 * as unknown. An optional Settings.xml in the common application data folder may replace the
 * external IP service URL before any request. Without that file the report stops after the
 * external IP. With it, each Host element is resolved, queried at the optional DnsServer, pinged
 * four times, scored for SLA and traced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Garralor.Network;

namespace iStatusMonitor {
    class Program {
        static void Main() {
            string appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Garralor\iStatusMonitor");
            var settingsFile = Path.Combine(appData, @"Settings.xml");
            // A missing file gives null settings; a file that is not well-formed XML makes
            // XElement.Parse throw.
            var settings = File.Exists(settingsFile) ? XElement.Parse(File.ReadAllText(settingsFile)) : null;
            if (settings == null) Console.WriteLine("No settings: " + settingsFile);
            else if (settings.Element("ExternalIpUrl") != null) ExternalIp.ServiceUrl = (string)settings.Element("ExternalIpUrl");

            var ni = Localhost.GetMyInterface();
            if (ni == null) {
                Console.WriteLine("Interface: none");
            }
            else {
                Report("Interface", ni.Name);
                Report("IP", Localhost.WhatsMyIp(ni));
                Report("Subnet mask", Localhost.WhatsMySubnetMask(ni));
                Report("Gateway", Localhost.WhatsMyGateway(ni));
                Report("Gateway MAC", Localhost.GetDefaultGatewayMac(ni));
                Report("DNS servers", Join(Localhost.WhatsMyDnsServers(ni)));
                Report("Media connected", Localhost.IsMediaConnected(ni));
            }
            Report("Network connected", Localhost.IsNetworkConnected());
            Report("External IP", ExternalIp.RequestExternalIp());
            if (settings == null) return;

            var dnsServer = (string)settings.Element("DnsServer");
            foreach (var host in settings.Elements("Host").Select(h => (string)h)) {
                var addresses = NsLookup.DoLookup(host);
                if (addresses == null || addresses.Length == 0) {
                    Report(host, "not found");
                    continue;
                }
                Report(host + " addresses", Join(addresses));
                if (dnsServer != null) Report(host + " A records from " + dnsServer, Join(NsLookup.DoDnsLookup(host, dnsServer)));
                var times = new List<int>();
                for (var i = 0; i < 4; i++) {
                    var ping = Pinger.PingHostData(host);
                    Report(host + " ping", ping.AmIUp ? "up, " + ping.RoundTrip + " ms, TTL " + ping.Ttl : "down");
                    if (ping.AmIUp) times.Add((int)ping.RoundTrip);
                }
                // Connect SLA takes the answered pings against the four tries; per SlaCalcTests, 3
                // of 4 gives 25, the share lost.
                Report(host + " connect SLA", SlaCalc.CalculateConnectSla(times.Count, 4) + " %");
                // Skipped when no ping answered, so the average is never taken over an empty list.
                if (times.Count > 0) Report(host + " performance SLA", SlaCalc.CalculatePerformanceSla(times) + " ms");
                Report(host + " trace route", Join(TraceRoute.GetTraceRoute(host, new byte[32])));
            }
        }

        static string Join<T>(IEnumerable<T> items) {
            // A null sequence stays null, so Report prints unknown.
            return items == null ? null : string.Join(", ", items);
        }

        static void Report(string label, object value) {
            Console.WriteLine(label + ": " + (value ?? "unknown"));
        }
    }
}
