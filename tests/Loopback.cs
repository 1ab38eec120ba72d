using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DNS.Server;
using Xunit;

// Tests bind port 53 and use the data folder: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// servers the tests start on this machine, and the programs they run
/// </summary>
public static class Loopback
{
    /// <summary>
    /// This is two folders above the build output directory.
    /// </summary>
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));

    public static readonly string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Garralor\iStatusMonitor");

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
        // The test fails if the server has not raised Listening within 5 seconds.
        Assert.True(listening.Wait(5000));
        return server;
    }

    /// <summary>
    /// answers every request with the text, until stopped
    /// </summary>
    public static HttpListener ServeText(string text, out string url)
    {
        // Port 0 lets the system pick a free port. It is released at once so HttpListener can bind
        // it.
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
        port.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        Task.Run(() =>
        {
            while (listener.IsListening)
            {
                // Once the listener is disposed, GetContext throws and this task ends.
                var context = listener.GetContext();
                var body = Encoding.ASCII.GetBytes(text);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });
        return listener;
    }

    /// <summary>
    /// runs the action on an empty data folder, then puts the folder back as it was
    /// </summary>
    public static void WithDataFolder(Action action)
    {
        var backup = DataFolder + ".backup";
        // The existing folder is moved aside, so the action starts with an empty folder.
        if (Directory.Exists(DataFolder)) Directory.Move(DataFolder, backup);
        Directory.CreateDirectory(DataFolder);
        try
        {
            action();
        }
        finally
        {
            // The folder is deleted with its contents before the backup is moved back, or the move
            // would collide with it.
            Directory.Delete(DataFolder, true);
            // If there was no folder before, none is left afterwards.
            if (Directory.Exists(backup)) Directory.Move(backup, DataFolder);
        }
    }

    /// <summary>
    /// runs a program of bin/ with mono, as the README does, and gives all it and its children print
    /// </summary>
    public static string Run(string program, string arguments = "")
    {
        var start = new ProcessStartInfo("mono", Path.Combine(Root, "bin", program) + " " + arguments)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
        };
        using (var process = Process.Start(start))
        {
            // This reads until standard output closes, which waits for the program and any child
            // still holding it.
            return process.StandardOutput.ReadToEnd();
        }
    }
}
