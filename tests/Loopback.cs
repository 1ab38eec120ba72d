using System.Net;
using System.Threading;
using DNS.Server;
using Xunit;

// Tests bind port 53 and use the data folder: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// servers the tests start on this machine
/// </summary>
public static class Loopback
{
    public static DnsServer StartDnsServer(string name, params string[] addresses)
    {
        var masterFile = new MasterFile();
        foreach (var address in addresses)
        {
            masterFile.AddIPAddressResourceRecord(name, address);
        }
        var server = new DnsServer(masterFile);
        var listening = new ManualResetEventSlim();
        server.Listening += (sender, e) => listening.Set();
        server.Listen(53, IPAddress.Loopback);
        Assert.True(listening.Wait(5000));
        return server;
    }
}
