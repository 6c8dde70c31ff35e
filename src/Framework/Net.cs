/*
 * Sends and receives messages through a transport and a packing chosen by name. Outgoing objects
 * are packed to bytes; bytes that cannot be sent now are queued and a connect starts, and
 * OnConnect flushes the queue in order. Incoming data goes to the packing's Unpack, which raises
 * onMsg. The connector is pumped on each "app_update" event, subscribed in the constructor and
 * removed in the finalizer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
	public class NetRequest
	{
		private NetConnector netConnector;
		private NetPacking netPacking;
		private Queue<byte[]> queueSend = new Queue<byte[]>();

		public NetRequest(string packing = "json", string connector = "socket")
		{
			netConnector = NetConnectorFactory.Create(connector);
			netConnector.onConnect += OnConnect;
			netConnector.onClose += OnClose;
			netConnector.onData += OnData;
			// Assigned through the property so the packing's heartbeat is copied to the connector.
			NetPacking = NetPackingFactory.Create(packing);

			Common.OnEvent("app_update", OnUpdate);
		}

		public NetConnector Connector
		{
			get {
				return netConnector;
			}
		}

		public NetPacking NetPacking
		{
			get {
				return netPacking;
			}
			// Setting this also copies the packing's heartbeat to the connector.
			set {
				SetNetPacking(value);
			}
		}

		public string Host { get; set; }
		public int Port { get; set; }

		public bool Connected {
			get {
				return netConnector.CurrentStatus == NetConnector.Status.Connected;
			}
		}

		/// <summary>
		/// Handlers pass straight to the connector, so they run alongside this class's own
		/// OnConnect.
		/// </summary>
		public event NetConnector.OnConnect onConnect {
			add {
				netConnector.onConnect += value;
			}
			remove {
				netConnector.onConnect -= value;
			}
		}
		
		public event NetConnector.OnClose onClose {
			add {
				netConnector.onClose += value;
			}
			remove {
				netConnector.onClose -= value;
			}
		}

		/// <summary>
		/// Handlers go to the packing current at subscription time; replacing NetPacking later
		/// leaves them on the old one.
		/// </summary>
		public event EventDelegate onMsg
		{
			add {
				NetPacking.onMsg += value;
			}
			remove {
				NetPacking.onMsg -= value;
			}
		}

		~NetRequest()
		{
			Common.OffEvent("app_update", OnUpdate);
		}

		public void Connect()
		{
			// Uses the Host and Port properties, which start as null and 0.
			netConnector.Connect(Host, Port);
		}

		public void Close()
		{
			netConnector.Close(string.Empty);
		}

		public void Send(byte[] bytes)
		{
			// Null or empty buffers are ignored.
			if(bytes != null && bytes.Length > 0){
				if(Connected){
					// A failed send while connected is queued and a reconnect begins.
					if(!netConnector.Send(bytes)){
						queueSend.Enqueue(bytes);
						Connect();
					}
				} else {
					queueSend.Enqueue(bytes);
					Connect();
				}
			}
		}

		public void Send(object obj)
		{
			Send(netPacking.Pack(obj));
		}

		public void Update()
		{
			netConnector.Update();
		}

		private void OnUpdate(params object[] args)
		{
			Update();
		}

		private void OnConnect()
		{
			// send all queued message packages; one that fails stays queued for the next connect
			while(queueSend.Count > 0){
				// Peek before Dequeue so a package that fails to send is kept.
				byte[] bytes = queueSend.Peek();
				if(!netConnector.Send(bytes)) break;
				queueSend.Dequeue();
			}
		}
		
		private void OnClose(string err)
		{
			
		}
		
		private void OnData(byte[] data)
		{
			if(this.NetPacking != null){
				this.NetPacking.Unpack(data);
			} else {
				Debug.LogWarning("NetRequest OnData NetPacking invalid.");
			}
		}

		private void SetNetPacking(NetPacking p)
		{
			netPacking = p;
			if(netPacking != null){
				// A null packing leaves the connector's previous heartbeat in place.
				netConnector.MsgHeartbeat = netPacking.MsgHeartBeat;
			}
		}
	}


	public class NetEvent
	{
		public static readonly string Connected = "net_connected";
		public static readonly string Closed = "net_closed";
		public static readonly string Data = "net_data";
		public static readonly string Msg = "net_msg";
	}
}
