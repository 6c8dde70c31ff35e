/*
 * Gates interstitial ads on the first mode's stored score and a cooldown timer, and answers SDK
 * rank-report and purchase events. Scores live in Record under "score_" plus the mode name; both
 * event handlers are registered in Init and removed in Remove.
 */
namespace Framework
{
	public class BaseDataSystem : SystemBase
	{
		[System.Serializable]
		public class ModeConfig
		{
			public string name;
			public string rank;
		}

		public ModeConfig[] modes;
		public float interAdSec = 60;
		public int interAdMinLevel = 7;

		protected bool canShowInterAd = true;

		public virtual void ShowInterAd()
		{
			bool allow = true;
			// With no modes configured the score gate is skipped and only the cooldown applies.
			// Example: interAdMinLevel 7 and a first-mode score of 5 blocks the ad.
			if(modes.Length > 0){
				ModeConfig mode = modes[0];
				int score = GetScore(mode.name);	
				if(score < interAdMinLevel){
					allow = false;
				}
			}
			if(allow){
				if (canShowInterAd) {
					SDKSystem.ShowAd(AdsType.Inter);
					// The flag stays false until CanShowInterAd runs interAdSec seconds later.
					canShowInterAd = false;
					Invoke("CanShowInterAd", interAdSec);
				} else if(!IsInvoking("CanShowInterAd")){
					Invoke("CanShowInterAd", interAdSec);
				}
			}
		}

		protected virtual void OnSDKRankReport(object p)
		{
			print("on rank report");
			for (int i = 0; i < modes.Length; i++) {
				ModeConfig mode = modes[i];
				int score = GetScore(mode.name);
				string lastScoreKey = "last_score" + mode.name;
				// Only a positive score differing from the last reported one, kept under
				// "last_score" plus the mode name, is sent, so repeated report events don't resend
				// it.
				if (score > 0 && score != Record.Get(lastScoreKey, 0)) {
					Record.Set(lastScoreKey, score);
					SDKSystem.ReportScore(score, mode.rank);
				}
			}
		}

		protected virtual void OnSDKPay(object[] p)
		{
			string id = (string)p[0];
			print("on pay:" + id);
			if(id == "noads"){
				SDKSystem.NoAds = true;
			}
		}

		private void CanShowInterAd()
		{
			canShowInterAd = true;
		}

		///
		/// static methods
		///

		public static int GetScore(string mode = "0")
		{
			// A mode with no stored score reads as 0.
			return Record.Get("score_" + mode, 0);
		}

		public static void SetScore(int score, string mode = "0")
		{
			Record.Set("score_" + mode, score);
		}

		protected override void Init()
		{
			base.Init();

			// listen sdk event
			Common.OnEvent("sdk_rank_report", OnSDKRankReport);
			Common.OnEvent("sdk_pay", OnSDKPay);
		}

		protected override void Remove()
		{
			base.Remove();

			Common.OffEvent("sdk_rank_report", OnSDKRankReport);
			Common.OffEvent("sdk_pay", OnSDKPay);
		}
	}
}
