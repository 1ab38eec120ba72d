/*
 * Checks name resolution through the system resolver, including a name given as a URL, and direct
 * queries to a DNS server started on loopback port 53.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Garralor.Network;
using Xunit;

public class NsLookupTests
{
    [Fact]
    public async Task LookupsOfLocalhost()
    {
        Assert.Contains(IPAddress.Loopback, NsLookup.DoLookup("localhost"));
        Assert.Contains(IPAddress.Loopback, NsLookup.DoLookup("http://localhost"));
        Assert.Contains(IPAddress.Loopback, await NsLookup.DoLookupAsync("localhost"));
        Assert.NotNull(NsLookup.DoReverseLookup(IPAddress.Loopback));
    }

    [Fact]
    public void UnresolvableNameGivesNull()
    {
        Assert.Null(NsLookup.DoLookup("nosuch.invalid"));
    }

    [Fact]
    public void DnsLookupAsksTheNamedServer()
    {
        using (Loopback.StartDnsServer("monitor.test", "127.0.0.2", "127.0.0.3"))
        {
            // Each record prints as name then address through the stub ARecord, in the order the
            // server answered.
            var records = NsLookup.DoDnsLookup("monitor.test", "127.0.0.1").Select(r => r.ToString()).ToList();
            Assert.Equal(new[] { "monitor.test 127.0.0.2", "monitor.test 127.0.0.3" }, records);
        }
    }
}
