/*
 * Paged guide window. A numeric Param opens only that page, with paging, tabs and the hide button
 * disabled; with no Param it opens page 0 with free paging. UpdateLogic follows pageCtrl.CurSel,
 * deactivating the previous UIGuidePage and activating the selected one. While a game is running,
 * the guide pauses it and listens for "guide_end". That event reveals a pulsing skip button and
 * stores the furthest finished page.
 */
using UnityEngine;
using DG.Tweening;

namespace Framework.AlsaTia.Small {
	public class UIGuide : UIWindow {
		public PageCtrl pageCtrl;
		public TabCtrl tabCtrl;
		public GameObject btnSkip, btnHide;
		private static bool guiding;
		public static bool Guiding {
			get{ return guiding; }
		}

		private DG.Tweening.Sequence skipEffect;
		/// <summary>
		/// -1 means no page is active, so the first UpdateLogic activates the selected page.
		/// </summary>
		private int curPage = -1;
		
		public void OnPage(int i){
			if (curPage != i) {
				ActivatePage (curPage, false);
				curPage = i;
				ActivatePage (curPage);
			}
		}

		public void ActivatePage(int i, bool b = true) {
			UIGuidePage page = pageCtrl.GetPage<UIGuidePage> (i);
			if (page) {
				page.Activate (b);
			}
		}

		public override void OnShow(){
			SDKSystem.ShowAd (0, false);
			guiding = true;
			btnSkip.SetActive (false);
			if (Param.Length > 0) {
				int i = int.Parse(Param);
				pageCtrl.SetCurPage (i, false);
				
				pageCtrl.Enabled = false;
				tabCtrl.gameObject.SetActive (false);
				btnHide.SetActive (false);
			} else {
				pageCtrl.SetCurPage (0, false);
				pageCtrl.Enabled = true;
				tabCtrl.gameObject.SetActive (true);
				btnHide.SetActive (true);
			}

			// Pauses the game and listens only if a game is started. OnHide resumes and
			// unsubscribes under the same check.
			if (GameBase.GameStarted) {
				GameBase.active.PauseGame(true);
				Common.OnEvent("guide_end", OnGuideEnd);
			}
		}

		public override void OnHide() {
			guiding = false;
			if (App.UI.IsShowing ("UIStart")) {
				SDKSystem.ShowAd (0, true);
			}
			ActivatePage(pageCtrl.CurSel, false);
			curPage = -1;
			// Restores the text scale that the skip tween may have left changed.
			btnSkip.transform.FindChild ("Text").localScale = Vector3.one;
			DG.Tweening.DOTween.Kill("skip_effect");

			if (GameBase.GameStarted) {
				GameBase.active.PauseGame(false);
				Common.OffEvent("guide_end", OnGuideEnd);
			}
			if (App.Data.GuideStep == UserGuideType.Guide1) {
				App.Data.NextGuide();
			}
		}

		protected override void UpdateLogic () {
			base.UpdateLogic ();
			if (pageCtrl.CurSel != curPage) {
				OnPage(pageCtrl.CurSel);
			}
		}

		void OnGuideEnd (System.Object p) {
			if (GameBase.GameStarted) {
				btnSkip.SetActive (true);
				Transform txt = btnSkip.transform.FindChild ("Text");
				DG.Tweening.DOTween.Kill("skip_effect");
				// The text grows to 1.5x in 0.5s and shrinks back in 0.25s, looping forever.
				// SetUpdate(true) uses unscaled time, so it still animates while timeScale is 0.
				DG.Tweening.DOTween.Sequence().Append(txt.DOScale(Vector3.one * 1.5f, 0.5f)).Append(txt.DOScale(Vector3.one * 1f, 0.25f)).SetLoops(-1).SetUpdate(true).SetId("skip_effect");

				int finished = Record.Get("guide", -1);
				int page = (int)((object[])p)[0];
				// Only raises the stored value, which defaults to -1. For example, with 2 stored,
				// finishing page 1 leaves it at 2.
				if(page > finished) {
					Record.Set("guide", page);
				}
			}
		}
	}
}
