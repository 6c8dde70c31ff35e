/*
 * Carries JSON over the CRLF-framed text packing. Each parsed line's "_id" selects a registered
 * NetPackage type, which is filled from the text and handled; unregistered ids are emitted to
 * onMsg as (id, json). Errors are logged with the raw bytes in hex.
 */
using System;
using System.Text;
using UnityEngine;

namespace Framework
{
	public class NetPackingJson : NetPackingText
	{
		/// <summary>
		/// Same CRLF terminator the text framing uses, so the heartbeat is sent as one complete
		/// line.
		/// </summary>
		static byte[] heartbeat = Encoding.UTF8.GetBytes(@"{""_id"":""hb""}" + "\r\n");
		private static NetPackingJson instance;

		public static NetPackingJson Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new NetPackingJson();
				}
				return instance;
			}
		}

		public override byte[] MsgHeartBeat {
			get {
				return heartbeat;
			}
		}
		
		public override byte[] Pack (object data)
		{
			// Strings pass unchanged, so already-serialized JSON is not quoted again.
			string str = (data is string) ? (string)data : JSON.SerializeObject(data);
			return base.Pack(str);
		}

		protected override void Parse (byte[] data)
		{
			try{
				string str = Encoding.UTF8.GetString(data);
				JsonObject json = (JsonObject)JSON.DeserializeObject(str);
				string sid = json["_id"].ToString();
				// is this message a valid package?
				if (msgPackages.ContainsKey(sid)) {
					Type t = msgPackages[sid];
					NetPackage p = UnityEngine.JsonUtility.FromJson(str, t) as NetPackage;
					p.Handle();
				}

				// emit as a message without package
				else if(!EmitMsg(sid, json)){
					Debug.LogWarning("NetPackingJson parse error: no handler for " + sid);
					return;
				}
			} catch(Exception e){
				Debug.LogError(string.Format("NetPackingJson parse error: {0}, {1}", e.Message, BitConverter.ToString(data)));
			}
		}
	}
}
