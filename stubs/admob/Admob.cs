// Stand-in for the Admob ad plug-in (admob.Admob, an ad service): a load takes time and is ready
// on the next frame (through Loom); a shown ad plays through its events at once (interstitial:
// opened, left application, closed; rewarded video: opened, rewarded, closed); the banner shows
// and hides.
using UnityEngine;

namespace admob
{
    public interface IAdmobListener
    {
        void onAdmobEvent(string adtype, string eventName, string paramString);
    }

    public class Admob
    {
        public delegate void AdmobEventHandler(string eventName, string msg);

        static Admob instance;
        bool interReady;
        bool videoReady;

        public event AdmobEventHandler bannerEventHandler;
        public event AdmobEventHandler interstitialEventHandler;
        public event AdmobEventHandler rewardedVideoEventHandler;

        /// <summary>Whether the banner is up (stand-in state, for tests).</summary>
        public bool bannerShowing { get; private set; }

        public static Admob Instance()
        {
            return instance ?? (instance = new Admob());
        }

        public void initAdmob(string bannerID, string fullID)
        {
            Debug.Log("admob: init banner " + bannerID + ", interstitial " + fullID);
        }

        /// <summary>size is the plug-in's AdSize.</summary>
        public void showBannerRelative(object size, int position, int marginY = 0)
        {
            if (!bannerShowing)
            {
                bannerShowing = true;
                bannerEventHandler?.Invoke("onAdLoaded", "");
            }
        }

        public void removeBanner()
        {
            bannerShowing = false;
        }

        public bool isInterstitialReady()
        {
            return interReady;
        }

        public void loadInterstitial()
        {
            Loom.QueueOnMainThread(() => interReady = true);
        }

        public void showInterstitial()
        {
            if (!interReady)
            {
                return;
            }
            interReady = false;
            Debug.Log("admob: interstitial shown");
            interstitialEventHandler?.Invoke("onAdOpened", "");
            interstitialEventHandler?.Invoke("onAdLeftApplication", "");
            interstitialEventHandler?.Invoke("onAdClosed", "");
        }

        public bool isRewardedVideoReady()
        {
            return videoReady;
        }

        public void loadRewardedVideo(string id)
        {
            Loom.QueueOnMainThread(() => videoReady = true);
        }

        public void showRewardedVideo()
        {
            if (!videoReady)
            {
                return;
            }
            videoReady = false;
            Debug.Log("admob: rewarded video shown");
            rewardedVideoEventHandler?.Invoke("onAdOpened", "");
            rewardedVideoEventHandler?.Invoke("onRewarded", "1");
            rewardedVideoEventHandler?.Invoke("onAdClosed", "");
        }
    }
}
