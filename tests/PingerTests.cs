/*
 * Checks Pinger and TraceRoute against loopback, which must answer, and against a name that cannot
 * resolve, which must count as down.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Garralor.Network;
using Xunit;

public class PingerTests
{
    [Fact]
    public void PingsOfLoopbackAreUp()
    {
        var data = Pinger.PingHostData("127.0.0.1");
        Assert.True(data.AmIUp);
        Assert.Equal(IPAddress.Loopback, data.Address);
        Assert.True(Pinger.PingIp(IPAddress.Loopback));
    }

    [Fact]
    public void AsyncPingsOfLoopbackCallBackWithTheReply()
    {
        foreach (var ping in new Action<Pinger.PingCompletedDelegate>[] { del => Pinger.PingHostDataAsync("127.0.0.1", del), del => Pinger.PingIpAsync(IPAddress.Loopback, del) })
        {
            var data = CallBack(ping);
            Assert.True(data.AmIUp);
            Assert.Equal(IPAddress.Loopback, data.Address);
        }
    }

    /// <summary>
    /// Turns a callback-style ping into a task: the test fails if no callback arrives within 10
    /// seconds, and a second callback would make SetResult throw.
    /// </summary>
    private static PingData CallBack(Action<Pinger.PingCompletedDelegate> ping)
    {
        var reply = new TaskCompletionSource<PingData>();
        ping((sender, e) => reply.SetResult(e.Data));
        Assert.True(reply.Task.Wait(10000));
        return reply.Task.Result;
    }

    [Fact]
    public void UnresolvableHostIsDown()
    {
        Assert.False(Pinger.PingHostData("nosuch.invalid").AmIUp);
        Assert.False(Pinger.PingHost("nosuch.invalid"));
        // The async forms report an unresolvable host by calling back with null data rather than
        // with down data.
        foreach (var ping in new Action<Pinger.PingCompletedDelegate>[] { del => Pinger.PingHostDataAsync("nosuch.invalid", del), del => Pinger.PingHostAsync("nosuch.invalid", del) })
            Assert.Null(CallBack(ping));
    }

    [Fact]
    public void TraceRouteToLoopbackIsOneHop()
    {
        // With a 32-byte payload, the route to loopback is a single hop, loopback itself.
        Assert.Equal(new[] { IPAddress.Loopback }, TraceRoute.GetTraceRoute("127.0.0.1", new byte[32]).ToArray());
    }
}
