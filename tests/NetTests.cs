/*
 * Drives the network layer against a separate server process, advancing engine frames while the
 * sockets work in the background. Launch starts the server first, reads its port from the first
 * output line, launches the app and points App.Net at that port; each test then subscribes
 * handlers and connects. Until pumps frames for up to 5 seconds, and Count reads the shared log
 * under the same lock the log sink takes. Dispose closes the request, then the app's connection,
 * then the server, so no socket or process outlives a test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Framework;
using UnityEngine;
using Xunit;

/// <summary>F7: NetSystem and NetRequest against the server stand-in, started on a free loopback port.</summary>
public class NetTests : IDisposable
{
    Process server;
    int port;
    NetRequest request;

    void StartServer(string mode = "")
    {
        var dll = Path.Combine(AppContext.BaseDirectory, "Server.dll");
        // The mode and the current port field form the arguments, e.g. "http 0" on a first start,
        // when port is still 0; a restart passes the port read earlier, so the server comes back
        // where the client is already pointed.
        server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + mode + port) { RedirectStandardOutput = true });
        // The server's first output line ends in ":<port>"; the last colon-separated piece is
        // parsed.
        port = int.Parse(server.StandardOutput.ReadLine().Split(':').Last());
    }

    void StopServer()
    {
        server.Kill();
        server.WaitForExit();
    }

    public void Dispose()
    {
        request?.Close();
        if (App.Net)
        {
            App.Net.Close();
        }
        if (server != null && !server.HasExited)
        {
            StopServer();
        }
    }

    /// <summary>Runs frames until done or 5 s have passed, giving the sockets time between frames.</summary>
    static bool Until(Func<bool> done)
    {
        var end = DateTime.Now.AddSeconds(5);
        // The final done() is returned, so a condition that becomes true on the last frame before
        // the deadline still passes.
        while (!done() && DateTime.Now < end)
        {
            Engine.Frame();
            Thread.Sleep(5);
        }
        return done();
    }

    static int Count(string line)
    {
        lock (Harness.Logs)
        {
            // Matching is by prefix, so "net closed" also counts a line such as "net closed:
            // Update: ...". The lock is the one the log sink takes when adding lines.
            return Harness.Logs.Count(l => l.StartsWith(line));
        }
    }

    /// <summary>The app with its NetSystem pointed at the stand-in.</summary>
    void Launch()
    {
        StartServer();
        Harness.Launch();
        App.Net.host = "127.0.0.1";
        App.Net.port = port;
    }

    [Fact]
    public void PackageSentOnConnectedIsAnsweredByItsRetPair()
    {
        Launch();
        // CTest is a non-public nested type of TestNetSystem, so it is created through reflection;
        // the log line awaited below carries _id 9999.
        var package = (PJson)Activator.CreateInstance(typeof(TestNetSystem).GetNestedType("CTest", BindingFlags.NonPublic));
        App.Net.OnEvent("connected", a => package.Send());
        App.Net.Connect();
        // The count must be exactly 1, so a doubled answer also fails the wait.
        Assert.True(Until(() => Count("TestPackage Handle:{\"serverlist\":null,\"errno\":0,\"errmsg\":null,\"_id\":\"9999\"}") == 1));
    }

    [Fact]
    public void HeartbeatAfterItsTimeoutAndPlainMessagesReachTheirIdHandlers()
    {
        Launch();
        var got = new List<object>();
        int beats = 0;
        App.Net.OnEvent("hb", a => beats++);
        App.Net.OnEvent("1", a => got.Add(a[0]));
        // The timeout is lowered to 100 so that an "hb" event fires well inside the 5-second wait.
        NetConnector.HEARTBEAT_TIMEOUT = 100;
        App.Net.Connect();
        Assert.True(Until(() => beats > 0));
        App.Net.Send("{\"_id\":\"1\",\"v\":\"x\"}");
        Assert.True(Until(() => got.Count == 1));
        // The handler registered under the message's _id receives the parsed JsonObject as its
        // first argument.
        Assert.Equal("x", ((JsonObject)got[0])["v"]);
    }

    [Fact]
    public void MessagesSentWhileConnectingGoOutInOrderOnceConnected()
    {
        Launch();
        var got = new List<object>();
        App.Net.OnEvent("1", a => got.Add(((JsonObject)a[0])["n"]));
        App.Net.Connect();
        for (int i = 0; i < 3; i++)
        {
            App.Net.Send("{\"_id\":\"1\",\"n\":" + i + "}");
        }
        // The three sends are made before the socket reports connected, so they go into a queue.
        Assert.False(App.Net.tcp.Connected);
        Assert.True(Until(() => got.Count == 3));
        // Numbers decode as long, hence 0L, 1L and 2L; the order must match the send order.
        Assert.Equal(new object[] { 0L, 1L, 2L }, got);
    }

    [Fact]
    public void ClosingTheServerMakesNetSystemRetryUntilItIsBack()
    {
        Launch();
        App.Net.Connect();
        Assert.True(Until(() => Count("net connected.") == 1));
        Assert.Equal(0, Count("net closed"));
        StopServer();
        // After the server is killed, the next update fails to connect and logs this line once,
        // followed by exactly one "reconnect 1..".
        Assert.True(Until(() => Count("net closed: Update: connect failed with error.") == 1));
        Assert.Equal(1, Count("reconnect 1.."));
        StartServer();
        // A second "net connected." shows the retry reached the restarted server on the same port.
        Assert.True(Until(() => Count("net connected.") == 2));
    }

    [Fact]
    public void LoadWWWGetsAndPostsThroughHttp()
    {
        // In "http " mode the server answers with the request's method, path and body, as the
        // expected texts below show.
        StartServer("http ");
        Harness.Launch();
        var url = "http://localhost:" + port + "/server/";
        Assert.Equal("GET /server/get.php?user=dallevio&pwd=123", LoadWWW.LoadSync(url + "get.php?user=dallevio&pwd=123").text);
        var form = new WWWForm();
        form.AddField("user", "dallevio");
        form.AddField("pwd", "123");
        Assert.Equal("POST /server/post.php user=dallevio&pwd=123", LoadWWW.LoadSync(url + "post.php", form).text);
    }

    [Fact]
    public void TcpClientRequestGetsLongLinesWholeAndClosesOnce()
    {
        Launch();
        request = new NetRequest("text", "tcpclient") { Host = "127.0.0.1", Port = port };
        var got = new List<string>();
        int closes = 0;
        request.onMsg += a => { lock (got) got.Add((string)a[0]); };
        request.onClose += e => closes++;
        // The second line is 1023 ASCII bytes followed by a three-byte UTF-8 character, so that
        // character spans byte 1024 and the line must be joined across that mark.
        request.onConnect += () => { request.Send("a"); request.Send(new string('x', 1023) + "中国" + new string('y', 2000)); };
        request.Connect();
        // onMsg may run off the main thread, so the list is read under the same lock the handler
        // takes.
        Assert.True(Until(() => { lock (got) return got.Count == 2; }));
        Assert.Equal(new[] { "a", new string('x', 1023) + "中国" + new string('y', 2000) }, got);
        request.Close();
        // The pause lets any late close callback arrive; closes must stay at 1.
        Thread.Sleep(200);
        Assert.Equal(1, closes);
    }

    [Fact]
    public void TextUnpackSplitsAndJoinsLinesAcrossReads()
    {
        var packing = new NetPackingText();
        // Traced: the first read gets every byte except the last byte of 中 and yields only "a",
        // since the empty line between the two CRLFs is dropped and "b" plus two bytes of 中 wait
        // for more input. The second read adds that last byte and a lone '\r', which completes no
        // line, so it returns null. The third read's "\n" ends "b中" and then yields "c".
        var bytes = Encoding.UTF8.GetBytes("a\r\n\r\nb中");
        Assert.Equal(new[] { "a" }, packing.Unpack(bytes.Take(bytes.Length - 1).ToArray()).Select(Encoding.UTF8.GetString));
        Assert.Null(packing.Unpack(new[] { bytes.Last(), (byte)'\r' }));
        Assert.Equal(new[] { "b中", "c" }, packing.Unpack(Encoding.UTF8.GetBytes("\nc\r\n")).Select(Encoding.UTF8.GetString));
    }
}
