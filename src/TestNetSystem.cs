/*
 * Network test script with three ways to talk to a server: a raw TcpClientConnector, a NetRequest,
 * and App.Net. Start waits for app startup, overrides the host and port, and runs only the App.Net
 * path, which registers handlers, connects, and sends a CTest packet once the "connected" event
 * fires.
 */
using UnityEngine;
using System.Collections;
using Framework;
using System.Collections.Generic;

public class TestNetSystem : BaseScript
{
    public string remoteHost = "localhost";
    public int remotePort = 9191;

	IEnumerator Start ()
	{
        yield return App.WaitStart();

        // Replaces whatever was set in the inspector before _NetSystem copies the values into
        // App.Net.
        remoteHost = "127.0.0.1";
        remotePort = 9191;
        _NetSystem();
	}

    TcpClientConnector tcpConnector = new TcpClientConnector();
    NetRequest netRequest = new NetRequest("json", "socket");

    void _TcpConnector()
    {
        // Handlers are attached before Connect so none of its events are missed.
        tcpConnector.onConnect += OnConnect;

        tcpConnector.onClose += (err) =>
        {
            print("on close:" + err);
        };

        tcpConnector.onData += (data) =>
        {
            print("on data:" + System.Text.Encoding.UTF8.GetString(data));
        };

        tcpConnector.Connect(remoteHost, remotePort);


    }

    void OnConnect()
    {
        print("on connect");

        // Sends 100 messages in a row as soon as the connection opens, each ending in its index
        // from 0 to 99.
        for (int i = 0; i < 100; ++i)
        {
            tcpConnector.Send(System.Text.Encoding.UTF8.GetBytes("Hello, this is 中国!" + i));
        }
    }

    void _NetRequestSend()
    {
        var j = new JsonObject();
        j["_id"] = "9999";
        for (int i = 0; i < 5; ++i)
            netRequest.Send(j.ToString());
    }

    void _NetRequest()
    {
        netRequest.Host = remoteHost;
        netRequest.Port = remotePort;

        netRequest.onConnect += () =>
        {
            print("on connect");
        };

        netRequest.onClose += (err) =>
        {
            print("on close:" + err);
        };

        netRequest.onMsg += (args) =>
        {
            print("on msg:" + args[0].ToString() + ", " + args[1].ToString());
        };

        _NetRequestSend();
    }

    void _NetSystem()
    {
        // Set before Connect is called at the end of this method.
        Framework.App.Net.host = remoteHost;
        Framework.App.Net.port = remotePort;

        Framework.App.Net.OnEvent("1", (args) =>
        {
            print("handle msg 1:" + args[0].ToString());
        });

        // Sending waits for the connected event, so the packet goes out only once the connection
        // is up.
        Framework.App.Net.OnEvent("connected", (args) =>
        {
            var j = new CTest();
            j.Send();
        });

        Framework.App.Net.Connect();
    }

    void _NetSystemDelay()
    {
        var j = new CTest();
        j.Send();
    }

    /// <summary>
    /// Packet whose public fields are filled with fixed sample values, giving Send a dictionary, a
    /// list, a string and a float to carry.
    /// </summary>
    class CTest : PJson
    {
        public Dictionary<string, string> dict;
        public List<int> list;
        public string a;
        public float f;

        public CTest()
        {
            var dict = new Dictionary<string, string>();
            dict.Add("1", "1");
            dict.Add("2", "2");

            this.dict = dict;
            var list = new List<int>();
            list.Add(1);
            list.Add(2);
            list.Add(3);
            this.list = list;
            a = "a";
            f = 12.34f;
        }

        public static string sid = "9999";
    }

    /// <summary>
    /// Reply type whose Handle prints the object as JSON.
    /// </summary>
    class STest : PJsonRet
    {
        public List<string> serverlist;

        public override void Handle()
        {
            print("TestPackage Handle:" + JSON.SerializeObject(this));
        }
    }
}
