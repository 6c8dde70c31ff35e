/*
 * Main menu window: it toggles sound, opens the guide, the ranking and the no-ads dialog, and
 * shows ad slot 0 while visible. OnShow fills the best-score panel from stored scores "0" and "1".
 */
using UnityEngine;

using UnityEngine.UI;
using DG.Tweening;
using Framework;
using admob;


namespace Framework.AlsaTia.Small
{
	public class UIStart : UIWindow {

		public GameObject imageSoundDisable;

		public GameObject hiObject;

		public void OnBtnSound()
		{
			Framework.App.Sound.Enabled = !Framework.App.Sound.Enabled;
			imageSoundDisable.SetActive(!Framework.App.Sound.Enabled);
		}

		public void OnBtnNoAds()
		{
			UIDialog.ShowDialog2(1004, -1, 1005, ()=>{
				Framework.App.SDK.RestoreTransactions();
			}, 1006, ()=>{
				Framework.App.SDK.Buy("noads");
			}, UIShowLevel.Default).SetTouchHide(true);
		}

		public void OnBtnGame()
		{
			SDKSystem.ShowGame2();
		}

		public void OnBtnRank()
		{
			SDKSystem.ShowRank();
		}

		public void OnBtnAsk()
		{
			Framework.App.UI.Show("UIGuide", (GameObject)null);
		}

		public override void OnShow ()
		{
			SDKSystem.ShowAd(0, true);

			int hiScore = GameBase.GetScore("0");
			int physicalIndex = GameBase.GetScore("1");
			// The panel is only switched on here; when both scores are zero its state is left as
			// it was.
			if(hiScore > 0 || physicalIndex > 0)
			{
				hiObject.SetActive(true);
				hiObject.transform.FindChild("0").GetComponent<TextCtrl>().SetTextFormat(hiScore);
				hiObject.transform.FindChild("1").GetComponent<TextCtrl>().SetTextFormat(physicalIndex);
			}
		}

		public override void OnHide ()
		{
			SDKSystem.ShowAd(0, false);

		}

		protected override void Init ()
		{
			base.Init ();
		}

		protected override void Active ()
		{
			base.Active ();
			// Resyncs the muted icon with the sound setting each time Active runs.
			this.imageSoundDisable.SetActive(!Framework.App.Sound.Enabled);
		}
	}

}
