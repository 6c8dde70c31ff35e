/*
 * Abstract transport that holds the remote address, connection status and heartbeat bytes;
 * subclasses supply Connect, Close, Send and the events. Update must be called regularly: while
 * connected it resends the heartbeat once more than HEARTBEAT_TIMEOUT milliseconds have passed
 * since timeMark.
 */
using System;

namespace Framework
{
	public abstract class NetConnector
	{
		public delegate void OnConnect();
		public delegate void OnClose(string err);
		public delegate void OnData(byte[] data);

		public static int HEARTBEAT_TIMEOUT = 20000;
		
		/// <summary>
		/// Volatile so reads see status changes written from other threads.
		/// </summary>
		protected volatile Status status = Status.Closed;
		protected DateTime timeMark;
		
		protected string remoteHost = "localhost";
		protected int remotePort = 9191;
		
		protected NetConnector() { }

		public Status CurrentStatus { 
			get {
				return status;
			} 
		}
		public bool Connected {
			get {
				return status == Status.Connected;
			}
		}

		public byte[] MsgHeartbeat { get; set; }
		
		public void SetAddr(string host, int port)
		{
			remoteHost = host;
			remotePort = port;
		}
		
		public virtual void Update()
		{
			if(Connected && MsgHeartbeat != null){
				// 判断心跳间隔
				DateTime time = DateTime.Now;
				// Example: with the 20000 ms timeout and 25 s elapsed, the heartbeat is sent and
				// the mark reset. An unset timeMark is the default DateTime, so the first check
				// sends at once.
				TimeSpan span = time - timeMark;
				if (span.TotalMilliseconds > HEARTBEAT_TIMEOUT)
				{
					Send(MsgHeartbeat);
					timeMark = time;
				}
			}
		}

		public bool Connect(string host, int port)
		{
			remoteHost = host;
			remotePort = port;
			return Connect();
		}

		public abstract bool Connect();
		public abstract void Close(string err = "");
		public bool Send(byte[] bytes) {
			return Send(bytes, bytes.Length);
		}
		public abstract bool Send(byte[] bytes, int len);
		public enum Status
		{
			Closed,
			Connecting,
			Connected,
		}
		
		public abstract event OnConnect onConnect;
		public abstract event OnClose onClose;
		public abstract event OnData onData;
	}
}
