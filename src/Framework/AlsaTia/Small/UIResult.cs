/*
 * Result screen shown after a game. OnShow puts the first ';' field of Param in the score text,
 * loads the user icon and triggers the interstitial. It saves game.Score as the high score for the
 * mode when it beats it, pulses the new-record badge, plays a voice effect picked by user sex and
 * scales the window in. The buttons hide the window and either return to the menu, emit
 * "game_replay" or share the score text with its tags stripped.
 */
using UnityEngine;

using UnityEngine.UI;
using DG.Tweening;
using admob;

namespace Framework.AlsaTia.Small
{
	public class UIResult : UIWindow {
		
		public TextCtrl textScore;
		public GameObject newRecord;

		public Button btnNext;

		public Image[] stars;
		public Sprite[] sprStars;

		public Image icon;

		public string Score {
			set {
				textScore.SetTextFormat(value);
			}
		}

		public bool NewRecord {
			set {
				newRecord.SetActive(value);
				
				Transform t = newRecord.transform;
				// The instance ID names the tween, so killing it first stops an earlier loop from
				// stacking; false leaves the badge hidden with no tween.
				string s = newRecord.GetInstanceID().ToString();
				DOTween.Kill(s, false);
				if(value)
				{
					t.localScale = Vector3.one;
					DOTween.Sequence().Append(t.DOScale(Vector3.one*1.2f, 0.3f)).Append(t.DOScale(Vector3.one, 0.5f)).SetLoops(-1).SetId(s);
				}
			}
		}

		public int Star
		{
			set
			{
				for(int i = 0; i < 3; i++)
				{
					stars[i].gameObject.SetActive(value > 0);
					// Value 2 gives the filled sprite to stars 0 and 1 and the empty one to star
					// 2; value 0 hides all three.
					stars[i].sprite = i >= value ? sprStars[0] : sprStars[1];
				}
			}
		}
		
		public void OnBtnHome()
		{
			Hide ();
			Framework.App.UI.Hide ("UIGame");
			// The start menu is shown only when the level list is not already showing.
			if(!Framework.App.UI.IsShowing("UILevel"))
			{
				Framework.App.UI.Show ("UIStart", (GameObject)null);
			}
		}
		
		public void OnBtnReplay()
		{
			Hide ();
			Framework.Common.EmitEvent ("game_replay");
		}

		public void OnBtnNext()
		{
			OnBtnReplay();
		}
		
		public void OnBtnNoAds()
		{
			UIDialog.ShowDialog2(1004, -1, 1005, ()=>{
				Framework.App.SDK.RestoreTransactions();
			}, 1006, ()=>{
				Framework.App.SDK.Buy("noads");
			}, UIShowLevel.Default).SetTouchHide(true);
		}

		public void OnBtnRank()
		{
			SDKSystem.ShowRank();
		}

		const char leftFlag = '<', rightFlag = '>';

		public void OnBtnScore()
		{
			SDKSystem.ShowShare(Convert(textScore.t.text), string.Empty, string.Empty);
		}

		public void OnBtnShare()
		{
			SDKSystem.ShowShare(Convert(textScore.t.text), string.Empty, string.Empty);
		}

		public override void OnShow ()
		{
			string[] ps = Param.Split(';');
			string result = ps[0];
			GameBase game = GameBase.active;
			textScore.gameObject.SetActive(true);
			textScore.SetTextRaw(result);
			
			string userIcon = Framework.App.Data.UserIcon;
			// An empty UserIcon keeps the current sprite.
			if(userIcon.Length > 0)
			{
				icon.sprite = Resources.Load<Sprite>("Texture/Icon/" + Framework.App.Data.UserIcon);
			}

			Framework.App.Data.ShowInterAd();

			bool isNewRecord = false;			
			int hiscore = GameBase.GetScore(game.Mode);
			int score = game.Score;
			if(score > hiscore)
			{				
				GameBase.SetScore(score, game.Mode);
				
				isNewRecord = true;
			}
			NewRecord = isNewRecord;
			
			int sex = Framework.App.Data.UserSex;
			Framework.App.Sound.PlayEffect(sex == 0 ? 107 : 108);

			transform.localScale = Vector3.one*0.8f;
			transform.DOScale(1, 0.25f).SetEase(Ease.OutBack);
		}

		GameObject winEffect;

		string Convert(string s)
		{
			string str = string.Empty;
			bool isConverting = false;
			// Drops everything from '<' through the next '>', so "<b>12</b>" becomes "12"; an
			// unclosed '<' drops the rest of the string.
			for(int i = 0; i < s.Length; i++)
			{
				if(!isConverting)
				{
					if(s[i] == leftFlag)
					{
						isConverting = true;
					}
					else
					{
						str += s[i];
					}
				}
				else
				{
					if(s[i] == rightFlag)
					{
						isConverting = false;
					}
				}
			}

			return str;
		}

		public override void OnHide ()
		{
			if(winEffect)
			{
				Destroy(winEffect);
				winEffect = null;
			}
		}

		public void OnBtnScore2()
		{
			SDKSystem.ShowComment();
		}
	}
}
