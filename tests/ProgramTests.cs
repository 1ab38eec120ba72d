/*
 * Runs the built programs under mono, each inside an emptied data folder that is restored
 * afterwards, and checks their console output and the files they leave. The monitor gets a local
 * HTTP service for its external IP and a loopback DNS server; other tests point ExternalIpUrl at a
 * port nothing listens on.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class ProgramTests
{
    // nothing listens there: the external IP is unknown without leaving this machine
    private const string NoIpService = "<ExternalIpUrl>http://127.0.0.1:9/</ExternalIpUrl>";

    [Fact]
    public void MonitorReportsTheLocalPartAndEachHost()
    {
        string url;
        using (Loopback.ServeText("198.51.100.7", out url))
        using (Loopback.StartDnsServer("localhost", "127.0.0.9"))
        {
            Loopback.WithDataFolder(() =>
            {
                File.WriteAllText(Path.Combine(Loopback.DataFolder, "Settings.xml"),
                    "<Settings><ExternalIpUrl>" + url + "</ExternalIpUrl><DnsServer>127.0.0.1</DnsServer>" +
                    "<Host>localhost</Host><Host>nosuch.invalid</Host></Settings>");
                var report = Loopback.Run("iStatusMonitor.exe");
                Assert.Contains("External IP: 198.51.100.7", report);
                Assert.Contains("localhost A records from 127.0.0.1: localhost 127.0.0.9", report);
                Assert.Contains("localhost ping: up", report);
                // All four pings of localhost answer, so the connect SLA, the lost share, is 0.
                Assert.Contains("localhost connect SLA: 0 %", report);
                Assert.Contains("nosuch.invalid: not found", report);
            });
        }
    }

    [Fact]
    public void ImportConfigKeepsThePreviousSettingsAndStartsTheMonitor()
    {
        Loopback.WithDataFolder(() =>
        {
            var settings = Path.Combine(Loopback.DataFolder, "Settings.xml");
            // An existing Settings.xml and an older .old file show that importing moves the
            // current settings to .old, replacing it, and copies the given file in.
            File.WriteAllText(settings, "<Settings />");
            File.WriteAllText(settings + ".old", "older");
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "<Settings>" + NoIpService + "<Host>localhost</Host></Settings>");

            var report = Loopback.Run("ImportConfig.exe", file);

            Assert.Equal(File.ReadAllText(file), File.ReadAllText(settings));
            Assert.Equal("<Settings />", File.ReadAllText(settings + ".old"));
            Assert.Contains("localhost ping: up", report);

            var before = Directory.GetFiles(Loopback.DataFolder).Select(File.ReadAllText).ToList();
            // Without a file argument nothing is printed and every file keeps its content.
            Assert.Equal("", Loopback.Run("ImportConfig.exe"));
            Assert.Equal(before, Directory.GetFiles(Loopback.DataFolder).Select(File.ReadAllText).ToList());

            // Import also works when there is no current Settings.xml to keep.
            File.Delete(settings);
            Assert.Contains("localhost ping: up", Loopback.Run("ImportConfig.exe", file));
            Assert.Equal(File.ReadAllText(file), File.ReadAllText(settings));
        });
    }

    [Fact]
    public void RestartiStatusStartsTheMonitor()
    {
        Loopback.WithDataFolder(() =>
        {
            File.WriteAllText(Path.Combine(Loopback.DataFolder, "Settings.xml"), "<Settings>" + NoIpService + "</Settings>");
            Assert.Contains("Network connected: ", Loopback.Run("RestartiStatus.exe"));
        });
    }

    [Fact]
    public void FirstRunGrantsUsersOnTheDataFolderAndItsFiles()
    {
        // Each nonempty line FirstRun prints is counted as one call, and exactly two are expected.
        Environment.SetEnvironmentVariable("windir", Path.Combine(Loopback.Root, "stubs"));
        Environment.SetEnvironmentVariable("programdata", Path.GetTempPath());
        var calls = Loopback.Run("FirstRun.exe").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(2, calls.Length);
        Assert.All(calls, call => Assert.Contains("/grant", call));
        Assert.All(calls, call => Assert.Contains("Users:(M,W)", call));
    }
}
