/*
 * Event name strings for ad callbacks. Each value equals its field name, so names received at
 * runtime, such as the eventName given to AdmobListenerProxy, can be compared against these
 * fields.
 */
using UnityEngine;

namespace admob
{
	/// <summary>
	/// Admob event.
	/// </summary>
	public class AdmobEvent
	{
		public static readonly string onAdLoaded = "onAdLoaded";
		public static readonly string onAdFailedToLoad = "onAdFailedToLoad";
		public static readonly string onAdOpened = "onAdOpened";
		public static readonly string adViewWillDismissScreen = "adViewWillDismissScreen";
		public static readonly string onAdClosed = "onAdClosed";
		public static readonly string onAdLeftApplication = "onAdLeftApplication";
		public static readonly string onRewardedVideoStarted = "onRewardedVideoStarted";
		public static readonly string onRewarded = "onRewarded";
	}
}
