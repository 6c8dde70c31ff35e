using UnityEngine;
using Framework;

namespace Framework.AlsaTia.Small
{
	public class UIPause : UIWindow {

		public void OnBtnHome()
		{
			Framework.App.Sound.Click();
			Hide ();
			Framework.App.UI.Hide ("UIGame");
			if(Framework.App.UI.ShowingWindows.Count == 0)
			{
				Framework.App.UI.Show ("UIStart", (GameObject)null);
			}
		}

		public void OnBtnReplay()
		{
			Framework.App.Sound.Click();
			Hide ();
			Framework.Common.EmitEvent ("game_replay");
		}

		public void OnBtnResume()
		{
			Framework.App.Sound.Click();
			Hide ();
		}
		
		public override void OnShow ()
		{
			SDKSystem.ShowAd(0, true);
		}
		
		public override void OnHide ()
		{
			SDKSystem.ShowAd(0, false);

			Common.EmitEvent("game_resume");
		}

		void OnEnable()
		{
			#if UNITY_ANDROID
			gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "154");
			#endif
		}
	
	}
}
