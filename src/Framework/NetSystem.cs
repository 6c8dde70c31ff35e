/*
 * Owns the game's main socket connection: it configures a NetRequest from host and port, relays
 * its connect, close and message callbacks as local and global events, and schedules retries with
 * doubling delays after each close. Prepare has to run before connecting, because it attaches
 * those handlers and registers the reply types found by reflection.
 */
using System.Collections;
using System.Collections.Generic;

namespace Framework
{
    public class NetSystem : SystemBase
    {
        public string host = "localhost";
        public int port = 9191;
        public int maxReconnectTimes = 3;
        public float reconnectDelay = 1.0f;
        /// <summary>
        /// Retries since the last successful connect; it is the exponent of the retry delay and
        /// goes back to zero in OnConnect.
        /// </summary>
        private int connectTimes = 0;
        public NetRequest tcp = new NetRequest("json","socket");

        public void Connect()
        {
            tcp.Host = host;
            tcp.Port = port;
            tcp.Connect();
        }

        /// <summary>
        /// Stores the new host and port so that later reconnects reuse them.
        /// </summary>
        public void Connect(string host,int port)
        {
            this.host = host;
            this.port = port;
            Connect();
        }

        public void Close()
        {
            tcp.Close();
        }

        public void Send(byte[]bytes)
        {
            tcp.Send(bytes);
        }

        public void Send(object data)
        {
            tcp.Send(data);
        }

        public void AddNetPackage<T>(string id) where T : NetPackage
        {
            tcp.NetPacking.AddPackage (id, typeof(T));
        }

        /// <summary>
        /// The returned request gets none of this system's close, message or reconnect handling,
        /// and the caller must connect it.
        /// </summary>
        public NetRequest CreateRequest(string host, int port, string packing = "json",NetConnector.OnConnect cb = null)
        {
            NetRequest request = new NetRequest(packing,"socket");
            request.Host = host;
            request.Port = port;
            if (cb != null)
                request.onConnect += cb;
            return request;
        }

        public override IEnumerator Prepare()
        {
            tcp.onConnect += OnConnect;
            tcp.onClose += OnClose;
            tcp.onMsg += OnMsg;
            InitPackage ();
            return base.Prepare();
        }

        protected virtual void OnConnect()
        {
            print ("net connected.");
            connectTimes = 0;
            // Cancels a pending retry, so a connection that succeeded some other way does not
            // start a second Connect.
            CancelInvoke ("Reconnect");
            EmitEvent ("connected");
            Common.EmitEvent (NetEvent.Connected);
        }

        protected virtual void OnClose(string err)
        {
            print ("net closed: " + err);
            // Delay doubles per attempt: with reconnectDelay 1 the retries wait 1, 2, 4 and 8
            // seconds, and at the fourth Reconnect connectTimes becomes 4, which is above
            // maxReconnectTimes 3, so retrying stops.
            Invoke ("Reconnect", reconnectDelay * (1 << connectTimes));
            EmitEvent ("closed");
            Common.EmitEvent (NetEvent.Closed);
        }

        protected virtual void OnMsg(params object[]args)
        {
            // args[0] must be the message id string; with only one argument the payload is null.
            string msgId = (string)args [0];
            object msg = args.Length > 1 ? args [1] : null;
            print ("net msg:" + msgId + ", " + msg);
            EmitEvent (msgId,msg);
            Common.EmitEvent (NetEvent.Msg,msgId,msg);
        }

        void Reconnect()
        {
            // The counter is not reset when retrying gives up, so only a successful OnConnect
            // allows new retries.
            if (++connectTimes <= maxReconnectTimes) {
                print ("reconnect " + connectTimes + "..");
                Connect ();
            } else {
                print ("reconnect max times, still failed, try later.");
            }
        }

        /// <summary>
        /// Pairs every PJsonRet subclass with a PJson subclass by name, then registers the reply
        /// type under the request type's sid value.
        /// </summary>
        void InitPackage()
        {
            System.Type[] types = ReflectionUtility.GetTypes ();
            Dictionary<string, System.Type> dSend = new Dictionary<string, System.Type> ();
            Dictionary<string, System.Type> dRet = new Dictionary<string, System.Type> ();
            System.Type typeSend = typeof(PJson);
            System.Type typeRet = typeof(PJsonRet);
            for (int i = 0; i < types.Length; i++) {
                System.Type type = types [i];
                // Reply types are tested first, so a type matching both bases is treated only as a
                // reply.
                if (type.IsSubclassOf (typeRet)) {
                    dRet [type.Name] = type;
                    continue;
                }
                if (type.IsSubclassOf (typeSend)) {
                    // The first character is replaced with S, so a request type named QLogin is
                    // stored under SLogin and pairs with a reply type named SLogin.
                    string tname = "S" + type.Name.Substring (1);
                    dSend [tname] = type;
                    continue;
                }
            }
            foreach (KeyValuePair<string, System.Type> item in dRet) {
                System.Type tret = item.Value;
                // Every reply type needs a matching request name, or this lookup throws
                // KeyNotFoundException.
                System.Type tsend = dSend [item.Key];
                
                App.Net.tcp.NetPacking.AddPackage ((string)ReflectionUtility.GetFieldValue (tsend, "sid"), tret);
            }
        }
    }
}
