/*
 * Checks that ExternalIp returns the text a local HTTP listener serves, and null after that
 * listener is disposed.
 */
using Garralor.Network;
using Xunit;

public class ExternalIpTests
{
    [Fact]
    public void ExternalIpIsTheServiceAnswerAndNullWhenItFails()
    {
        string url;
        using (Loopback.ServeText("198.51.100.7", out url))
        {
            ExternalIp.ServiceUrl = url;
            Assert.Equal("198.51.100.7", ExternalIp.RequestExternalIp());
        }
        Assert.Null(ExternalIp.RequestExternalIp());
    }
}
