using System.Linq;
using System.Net;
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
    public void TraceRouteToLoopbackIsOneHop()
    {
        Assert.Equal(new[] { IPAddress.Loopback }, TraceRoute.GetTraceRoute("127.0.0.1", new byte[32]).ToArray());
    }
}
