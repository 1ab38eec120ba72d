/*
 * Checks Localhost against the Linux kernel tables /proc/net/route and /proc/net/arp, and checks
 * which addresses IsIpValid rejects.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Garralor.Network;
using Xunit;

public class LocalhostTests
{
    [Fact]
    public void IsIpValidRejectsLoopbackAndLinkLocal()
    {
        Assert.False(Localhost.IsIpValid(IPAddress.Loopback));
        Assert.False(Localhost.IsIpValid(IPAddress.Parse("169.254.1.1")));
        Assert.True(Localhost.IsIpValid(IPAddress.Parse("192.0.2.2")));
    }

    [Fact]
    public void MyInterfaceAndGatewayAreThoseOfTheDefaultRoute()
    {
        var route = File.ReadLines("/proc/net/route").Skip(1).Select(l => l.Split('\t')).First(r => r[1] == "00000000");
        var ni = Localhost.GetMyInterface();
        Assert.Equal(route[0], ni.Name);
        // The gateway column is hex in host byte order, which IPAddress(long) reads the same way
        // on a little-endian machine: 0101A8C0 gives 192.168.1.1.
        Assert.Equal(new IPAddress(Convert.ToInt64(route[2], 16)), Localhost.WhatsMyGateway(ni));
    }

    [Fact]
    public void GatewayMacIsTheOneInTheArpTable()
    {
        Environment.SetEnvironmentVariable("PATH", Path.Combine(Loopback.Root, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));
        var ni = Localhost.GetMyInterface();
        var gateway = Localhost.WhatsMyGateway(ni).ToString();
        // Columns are split on spaces and column 3 is the MAC; a gateway missing from the table
        // expects null.
        var entry = File.ReadLines("/proc/net/arp").Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).FirstOrDefault(e => e[0] == gateway);
        Assert.Equal(entry?[3], Localhost.GetDefaultGatewayMac(ni));
    }
}
