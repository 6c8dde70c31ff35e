/*
 * Wraps an IAdmobListener as the Java interface com.admob.plugin.IAdmobListener. AndroidJavaProxy
 * calls methods by name, so onAdmobEvent forwards each event and skips it when no listener is set.
 */
using UnityEngine;

namespace admob
{
	public class AdmobListenerProxy:AndroidJavaProxy
	{
		private IAdmobListener listener;
		
		internal AdmobListenerProxy (IAdmobListener listener):base ("com.admob.plugin.IAdmobListener")
		{
			this.listener = listener;
		}
		
		void onAdmobEvent (string adtype, string eventName, string paramString)
		{
			if (listener != null) {
				listener.onAdmobEvent (adtype, eventName, paramString);
			}

		}
		
		string toString ()
		{
			return "AdmobListenerProxy";
		}
	}
}
