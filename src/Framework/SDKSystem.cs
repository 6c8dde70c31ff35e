/*
 * Connects the game to Unity IAP as the store listener, to the Admob plugin for banner,
 * interstitial and rewarded video ads, and to share, comment and ranking entry points that open
 * pages or show tips. Prepare starts the store and the ads; the store later reports back through
 * OnInitialized or OnInitializeFailed, and each purchase through ProcessPurchase or
 * OnPurchaseFailed. Static ShowAd reaches the instance through App.SDK, and the no-ads flag is
 * kept in Record so it outlasts restarts. Outcomes reach the rest of the game as Common events
 * such as sdk_pay, ads_clicked, ads_rewarded and ads_closed_video.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

using DG.Tweening;
using LitJson;

namespace Framework
{    
    public class SDKSystem : SystemBase,IStoreListener
    {        
        public bool useRank = true;
        /// <summary>
        /// When true, ProcessPurchase checks the receipt through ValidateReceipt before emitting
        /// sdk_pay.
        /// </summary>
        public bool validatePay = false;

        public enum AdsPlatform { None, IOS, Android }
        [System.Serializable]
        public class PayProductData
        {
            public string id;
            public ProductType type;
        }
        [System.Serializable]
        public class AdsConfig
        {
            public AdsPlatform platform;
            public string banner;
            public string inter;
            public string video;
        }

        /// <summary>
        /// Each entry is registered with the store in InitPay, so this array must not be null.
        /// </summary>
        public PayProductData[] products;

        /// <summary>
        /// Both stay null until the store calls OnInitialized; Buy(string) and RestoreTransactions
        /// use them directly and throw if called earlier.
        /// </summary>
        IStoreController controller;
        IExtensionProvider extensions;

        /// <summary>
        /// Cast to int and passed to showBannerRelative as the banner position.
        /// </summary>
        public enum AdsPos { Top = 2, Bottom = 8 }

        public override IEnumerator Prepare()
        {            
            // Order: ranking, then the store, then ads, and base.Prepare last.
            if (useRank) { InitRank (null); }
            InitPay ();
            InitAd ();
            return base.Prepare ();
        }

        public static string UrlApp {
            get {
                return GetUrlApp ();
            }
        }

        public static string PathShareImage {
            get {
                return FileUtility.persistentPath + "_share.png";
            }
        }

        public static string GetUrlApp()
        {
            return "http://apps.example/app/detail?id=" + Application.bundleIdentifier;
        }        

        public static void ShowGame2 () {
            Application.OpenURL ("http://apps.example/app/home/");
        }

        public static void ShowGame()
        {
        }
        
        public static void ShowComment()
        {
            string url = "http://apps.example/app/detail?id=" + Application.bundleIdentifier + "&comment=1";
            Application.OpenURL (url);
        }
        
        /// <summary>
        /// An empty url falls back to UrlApp, and an empty image falls back to PathShareImage after
        /// a screenshot is requested under the same file name.
        /// </summary>
        public static void ShowShare(string text,string url = "",string image = "")
        {
            if(url.Length == 0)
            {
                url = UrlApp;
            }
            if(image.Length == 0)
            {
                image = PathShareImage;
                Common.CaptureScreenshot ("_share.png");
            }
            UITip.ShowTip (11);
        }

        public static void InitRank(System.Action<bool>cb = null)
        {
        }
        
        public static void ShowRank()
        {            
            UITip.ShowTip (11);
        }

        public static void ReportRank()
        {
            Common.EmitEvent ("sdk_rank_report");
        }       

        public static void ReportScore(int score,string board,System.Action<bool>cb = null)
        {
        }

        public void InitPay()
        {
            // Every configured product is added to one builder, and Initialize then starts the
            // store asynchronously with this object as listener.
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            for(int i = 0;i < products.Length;i++)
            {
                PayProductData data = products[i];
                builder.AddProduct (data.id, data.type);
            }
            UnityPurchasing.Initialize(this,builder);
        }

        public void Buy(int i)
        {
        }
        public void Buy(string id)
        {
            controller.InitiatePurchase (id);
        }

        public void RestoreTransactions()
        {
            // Restore runs through the Apple extension, and the callback chooses a tip by the
            // result.
            extensions.GetExtension<IAppleExtensions> ().RestoreTransactions (delegate(bool result) {
                UITip.ShowTip (result ? 16 : 17);
            });
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
            this.extensions = extensions;
        }

        public void OnInitializeFailed2(InitializationFailureReason error)
        {
            UITip.ShowTip (string.Format (Common.String (13), error.ToString ()));
        }
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            OnInitializeFailed2(error);
        }

        /// <summary>
        /// PurchaseProcessingResult.Complete is returned either way, so a receipt that fails
        /// validation finishes the transaction without raising sdk_pay.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
            bool sucess = true;
            if (validatePay) {
                sucess = ValidateReceipt (e.purchasedProduct.receipt);
            }
            if (sucess) {
                Common.EmitEvent ("sdk_pay", e.purchasedProduct.definition.id);
            }
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed2(Product i, PurchaseFailureReason p) {
            UITip.ShowTip (string.Format (Common.String(15),p.ToString()));
        }
        public void OnPurchaseFailed(Product i, PurchaseFailureReason p) {
            OnPurchaseFailed2(i, p);
        }

        bool ValidateReceipt(string receipt)
        {
            bool validPurchase = true;
            return validPurchase;
        }



        //ad
        static bool noads = false;
        /// <summary>
        /// Reading returns the cached flag; writing goes through SetNoAds so the banner and the
        /// stored record are updated too.
        /// </summary>
        public static bool NoAds {
            get {
                return noads;
            }
            set {
                SetNoAds (value);
            }
        }

        static void SetNoAds(bool b)
        {
            // The banner is removed before noads becomes true, because ShowAd returns early for
            // banners once the flag is set. Only true is written to Record; setting false changes
            // just the in-memory flag.
            if (b) { ShowAd(AdsType.Banner,false);Record.Set ("noads", b ? 1:0); }
            noads = b;
        }

        public AdsConfig[] adsConfig;
        public AdsPos bannerPos = AdsPos.Top;


        /// <summary>
        /// With the default index of -1 this returns the first entry whose platform is Android; any
        /// other index must be in range, e.g. index 5 with two entries gives null, as does no
        /// matching entry.
        /// </summary>
        AdsConfig GetAdsConfig(int index = -1) {
            if (index == -1)
            {
                AdsPlatform platform = AdsPlatform.Android;
                for (int i = 0; i < adsConfig.Length; i++)
                {
                    AdsConfig config = adsConfig[i];
                    if (config.platform == platform)
                    {
                        return config;
                    }
                }
            }
            else if(index >= 0 && index < adsConfig.Length)
            {                    
                return adsConfig [index];
            }
            return null;
        }

        void InitAd()
        {
            // Restores the no-ads choice from an earlier session before any ad is requested.
            int noads = Record.Get ("noads", (int)0);
            SDKSystem.noads = noads == 1;

            AdsConfig config = GetAdsConfig ();
            if (config != null)
            {
                admob.Admob ad = admob.Admob.Instance ();
                ad.initAdmob (config.banner, config.inter);
                // Passing false preloads the interstitial and the rewarded video so they are ready
                // to show later; with noads set, the interstitial preload is skipped.
                ShowAd (AdsType.Inter,false);
                ShowAd (AdsType.Video,false);
                ad.bannerEventHandler += OnAdsEventBanner;
                ad.interstitialEventHandler += OnAdsEventInter;
                ad.rewardedVideoEventHandler += OnAdsEventVideo;
            }
        }

        void OnAdsEventBanner(string eventName, string msg)
        {
            OnAdsEvent (AdsType.Banner, eventName, msg);
        }

        void OnAdsEventInter(string eventName, string msg)
        {
            OnAdsEvent (AdsType.Inter,eventName, msg);
            // Once an interstitial closes, the next one is loaded right away.
            if (eventName == admob.AdmobEvent.onAdClosed) {
                ShowAd (AdsType.Inter,false);
            }
        }

        void OnAdsEventVideo(string eventName, string msg)
        {
            OnAdsEvent (AdsType.Video,eventName, msg);
            if (eventName == admob.AdmobEvent.onAdClosed)
            {
                ShowAd (AdsType.Video,false);
                // The video is reloaded first, then the close is announced with the plugin
                // message.
                Common.EmitEvent ("ads_closed_video",msg);
            }
        }

        void OnAdsEvent(AdsType type,string eventName,string msg)
        {
            // Leaving the app is counted as a click; any other event name only passes through here
            // unhandled.
            if(eventName == admob.AdmobEvent.onAdLeftApplication)
            {
                BaseScript.log ("ads clicked:{0}", type);
                Common.EmitEvent ("ads_clicked", type);
            }
            else if(eventName == admob.AdmobEvent.onRewarded)
            {
                BaseScript.log ("ads rewarded: {0}", msg);
                Common.EmitEvent ("ads_rewarded");
            }
        }

        public static void ShowAd(AdsType type,bool show = true)
        {
            ShowAd ((int)type, show);
        }

        public static void ShowAd(int type,bool show = true)
        {
            // Rewarded video is exempt from no-ads, so the player can still pick rewards after
            // buying ad removal.
            if (noads && type != (int)AdsType.Video) { return; }
            admob.Admob ad = admob.Admob.Instance ();
            SDKSystem sys = App.SDK;
            switch (type) {
            case (int)AdsType.Banner:
                if (show)
                {
                    ad.showBannerRelative (admob.AdSize.Banner, (int)sys.bannerPos);
                }
                else
                {
                    ad.removeBanner ();
                }
                break;
            case (int)AdsType.Inter:
                if (show)
                {
                    // If the ad isn't ready, show only starts loading it, so the caller must ask
                    // again later to actually display it.
                    if (ad.isInterstitialReady ()) {
                        ad.showInterstitial ();
                    }else {
                        ad.loadInterstitial ();
                    }
                }
                else
                {
                    ad.loadInterstitial ();
                }
                break;
            case (int)AdsType.Video:
                // The video unit id comes from the config, so without a matching config nothing is
                // shown or loaded.
                AdsConfig config = sys.GetAdsConfig ();
                if (config != null)
                {
                    if (show)
                    {
                        if (ad.isRewardedVideoReady ()) {
                            ad.showRewardedVideo ();
                        }
                        else {
                            ad.loadRewardedVideo (config.video);
                        }
                    }
                    else
                    {
                        ad.loadRewardedVideo (config.video);
                    }
                }
                break;
            }
        }

        public static bool IsVideoReady()
        {
            admob.Admob ad = admob.Admob.Instance ();
            return ad.isRewardedVideoReady();
        }

        public static bool IsAdsReady(AdsType type = AdsType.Video)
        {
            admob.Admob ad = admob.Admob.Instance ();
            switch (type) {
            case AdsType.Inter:
                return ad.isInterstitialReady ();
            case AdsType.Video:
                return ad.isRewardedVideoReady ();
            }
            // Banners and unknown types count as always ready.
            return true;
        }

    }
}
