/*
 * Keeps player data in Record: money, guide step, user profile and ad counters. Ad counters are
 * also cached in fields, read in Prepare with a default of 3 and written back on every set.
 * ShowInterAd gates interstitial ads by the first mode's score, the active game's score and a
 * cooldown flag. OnSDKPay adds moneyBuy when the "money" product is bought and emits pay_money
 * with the new total.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Framework;
using Framework.AlsaTia;

namespace Framework
{
	// 数据系统
	public class DataSystem : BaseDataSystem
	{
		public int moneyBuy = 1000000;
		public int maxAdsScore = 10000;

		int interAdsTimes;
		int videoAdsTimes;
		// 货币
		public static int Money
		{
			get
			{
				return Record.Get("money", 0);
			}
			set
			{
				Record.Set("money", value);
			}
		}

		// 广告次数统计
		public int GetAdsTimes(AdsType type)
		{
			if (type == AdsType.Inter) return interAdsTimes;
			return videoAdsTimes;
		}

		public void SetAdsTimes(AdsType type, int value)
		{
			if (type == AdsType.Inter)
			{
				interAdsTimes = value;
				Record.Set(GetAdsSaveName(AdsType.Inter), value);
			}
			else
			{
				videoAdsTimes = value;
				Record.Set(GetAdsSaveName(AdsType.Video), value);
			}
		}

		public string GetAdsSaveName(AdsType type)
		{
			// The key ends with the enum's integer value, so each ad type has its own record.
			return "ads_times" + (int)type;
		}

		public override void ShowInterAd()
		{
			// No ad while the first mode's stored score is below interAdMinLevel.
			var show = true;
			if (modes.Length > 0)
			{
				if(GetScore(modes[0].name) < interAdMinLevel)
				{
					show = false;
				}
			}

			if (show && GameBase.active)
			{
				// With a game running, the result depends only on its current score reaching
				// maxAdsScore.
				show = GameBase.active.Score >= maxAdsScore;
			}

			if (show)
			{
				if (canShowInterAd)
				{
					SDKSystem.ShowAd(1);
					canShowInterAd = false;
					// Starts the cooldown: the flag is cleared and a call to CanShowInterAd is
					// scheduled after interAdSec seconds.
					Invoke("CanShowInterAd", interAdSec);
				}
				else
				{
					// Makes sure a cooldown call is pending, without scheduling a second one.
					if(!IsInvoking("CanShowInterAd"))
					{
						Invoke("CanShowInterAd", interAdSec);
					}
				}
			}
		}

		public int GuideStep
		{
			get { return Record.Get("guide", 0); }
			set { Record.Set("guide", value); }
		}

		public void Guide(int step)
		{
			if (step == GuideStep)
			{
				if (step == 0)
				{
					var c = App.UI.GetContainer(UIShowLevel.Front1);
				}
			}
		}

		public void NextGuide()
		{
			GuideStep++;
		}

		public string UserName
		{
			get
			{
				return Record.Get("name", string.Empty);
			}
			set
			{
				Record.Set("name", value);
			}
		}
		public int UserSex
		{
			get
			{
				return Record.Get("sex", 0);
			}
			set
			{
				Record.Set("sex", value);
			}
		}
		public string UserIcon
		{
			get
			{
				return Record.Get("icon", string.Empty);
			}
			set
			{
				Record.Set("icon", value);
			}
		}

		public override IEnumerator Prepare()
		{
			// Three is the count used when nothing is stored yet.
			interAdsTimes = Record.Get(GetAdsSaveName(AdsType.Inter), 3);
			videoAdsTimes = Record.Get(GetAdsSaveName(AdsType.Video), 3);
			return base.Prepare();
		}

		protected override void OnSDKPay(object[] p)
		{
			base.OnSDKPay(p);
			var sku = (string)p[0];
			print("on pay:" + sku);
			if (sku == "money")
			{
				// Uses the same "money" key as the Money property.
				var m = Record.Get("money", 0);
				m += moneyBuy;
				Record.Set("money", m);
				G.F(14, G.S(2090));
				Common.EmitEvent("pay_money", m);
			}
		}

		// guide
		public void NextGuide2()
		{
			GuideStep++;
		}

		public void Guide2(int step)
		{
			// Acts only when step equals the stored GuideStep; step 0 opens the user edit dialog
			// inside the Front1 container.
			if (step == GuideStep)
			{
				if (step == 0)
				{
					var c = App.UI.GetContainer(UIShowLevel.Front1);
					App.UI.Show("UIDialogUserEdit", c.gameObject);
				}else if(step == UserGuideType.Guide1)
				{
					App.UI.Show ("UIGuide", (GameObject)null);
				}
			}
		}
	}
}
