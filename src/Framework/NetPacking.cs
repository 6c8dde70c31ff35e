using System;
using System.Collections.Generic;

namespace Framework
{
	public abstract class NetPacking
	{
		// key:消息号, value:消息类型
		protected Dictionary<string, Type> msgPackages = new Dictionary<string, Type>();

		public abstract byte[] Pack(object data);
		public abstract byte[][] Unpack(byte[] data);
		
		private event EventDelegate onmsg;

		public event EventDelegate onMsg {
			add {
				onmsg += value;
			}
			remove {
				onmsg -= value;
			}
		}

		/// <summary>
		/// Identity transforms. Subclasses that change framing would apply them here.
		/// </summary>
		public byte[] Encode(byte[] data)
		{
			return data;
		}

		public byte[] Decode(byte[] data)
		{
			return data;
		}

		public virtual void AddPackage(string id, Type t)
		{
			// The first registration for an id wins. Later ones are only logged.
			if (!msgPackages.ContainsKey(id))
			{
				msgPackages[id] = t;
			} else
			{
				UnityEngine.Debug.LogWarning(string.Format("msg package [{0}] has been set: {1} -> {2}", id, msgPackages[id].ToString(), t.ToString()));
			}
		}

		// message package can be customed
		public virtual byte[] MsgHeartBeat {
			get {
				// default heartbeat package is null
				return null;
			}
		}
		
		// @returns
		//	return true: msg emitted
		//	return false: no msg found, need process elsewhere
		protected bool EmitMsg(params object[] args)
		{
			if (onmsg != null) {
				onmsg(args);
				return true;
			}
			return false;
		}
	}
}
