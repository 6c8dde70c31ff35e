/*
 * Static shortcuts for money and shop screens: MoreMoney offers a purchase dialog when Money is
 * zero or less, otherwise opens the money import window.
 */
using UnityEngine;
using Framework;

public static class C
{
	// 充值引导
	public static void MoreMoney()
	{
		if (DataSystem.Money <= 0)
		{
			UIDialog.ShowDialog1(2094, -1, 0, () => { BuyMoney(); });
		}else
		{
			ImportMoney();
		}
	}

	public static void BuyMoney()
	{
		App.SDK.Buy("money");
	}

	public static void ImportMoney()
	{
		App.UI.Show("UIDialogMoney");
	}

	public static void ShowShopCure()
	{
		App.UI.Show("UIShop", "2");
	}

	public static void BuyThings(string tid)
	{
		App.UI.Show("UIDialogBuy", tid);
	}
}
