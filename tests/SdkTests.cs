/*
 * Runs the launched program's purchase, ad, share and rank flows, where purchases fail unless
 * StoreStandIn.ApproveNext was called for that product first. Shows waits half a second for
 * delayed tips before reading the screen, Die forces a game over at a chosen power, and
 * Interstitials counts the admob log line. Several tests relaunch on the same save to check which
 * results persist.
 */
using System.IO;
using System.Linq;
using Framework;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Purchases through the billing stand-in, ads through the ad stand-in, saved money, share and rank.</summary>
public class SdkTests
{
    static bool Banner
    {
        // Reads the flag kept on the admob singleton.
        get { return admob.Admob.Instance().bannerShowing; }
    }

    static void Shows(string text)
    {
        Engine.Wait(0.5f);
        Assert.Contains(text, Engine.Screen());
    }

    [Fact]
    public void PurchasesAnsweredUnpaidShowTheFailureTipAndChangeNothing()
    {
        Harness.Launch();
        App.Data.GuideStep = 2;
        Engine.Click("BtnNoAds");
        Engine.Click("bg/BtnPositive");
        // A declined purchase leaves NoAds false and the banner showing.
        Shows("Purchase failed: PaymentDeclined");
        Assert.False(SDKSystem.NoAds);
        Assert.True(Banner);
        Engine.Click("BtnNoAds");
        Engine.Click("bg/BtnNegative");
        Shows("Restore failed.");
        Engine.Wait(3f);
        Engine.Click("BtnPlay");
        Play.Close();
        int money = Play.Game.player.Money;
        C.MoreMoney();
        // With no saved coins, MoreMoney offers a purchase; the neutral button starts it and, once
        // declined, both saved and run money stay unchanged.
        Assert.Contains("You have no saved coins. Buy some?", Engine.Screen());
        Engine.Click("bg/BtnNeutral");
        Shows("Purchase failed: PaymentDeclined");
        Assert.Equal(0, DataSystem.Money);
        Assert.Equal(money, Play.Game.player.Money);
    }

    [Fact]
    public void ApprovedPurchasesAddSavedMoneyAndRemoveAdsForGood()
    {
        Harness.Launch();
        Assert.True(Banner);
        StoreStandIn.ApproveNext("noads");
        Engine.Click("BtnNoAds");
        Engine.Click("bg/BtnPositive");
        // An approved "noads" purchase hides the banner at once, and after the relaunch NoAds is
        // still set.
        Assert.False(Banner);
        App.Data.GuideStep = 2;
        Harness.Relaunch();
        Assert.True(SDKSystem.NoAds);
        Assert.False(Banner);
        Engine.Click("BtnPlay");
        Play.Close();
        Engine.Click("tabs/3");
        StoreStandIn.ApproveNext("money");
        Engine.Click("money/buy");
        // An approved money purchase adds moneyBuy to the saved coins.
        Assert.Equal(App.Data.moneyBuy, DataSystem.Money);
        Assert.Contains("money/num: Saved coins: " + App.Data.moneyBuy, Engine.Screen());
    }

    [Fact]
    public void ImportingSavedMoneyMovesItIntoTheRun()
    {
        Harness.Launch();
        App.Data.GuideStep = 2;
        Engine.Click("BtnPlay");
        Play.Close();
        int money = Play.Game.player.Money;
        Engine.Click("tabs/3");
        StoreStandIn.ApproveNext("money");
        Engine.Click("money/buy");
        Engine.Click("money/use");
        Engine.Type("UIDialogMoney/bg/input", "300");
        Engine.Click("UIDialogMoney/bg/BtnPositive");
        // Moving 300 lowers the saved coins by 300 and raises the run's money by 300.
        Assert.Equal(App.Data.moneyBuy - 300, DataSystem.Money);
        Assert.Equal(money + 300, Play.Game.player.Money);
        Shows("Moved 300 coins into this life.");
        C.MoreMoney();
        // Once saved coins exist, MoreMoney opens the move dialog instead of the purchase offer.
        Assert.True(App.UI.IsShowing("UIDialogMoney"));
    }

    [Fact]
    public void EachAdRowGrantsAnItemAndCountsDownToZero()
    {
        var p = Play.Start().player;
        Engine.Click("tabs/3");
        int before = p.GetThingCount("3001") + p.Money;
        // Raising ads_clicked without clicking a row grants nothing.
        Common.EmitEvent("ads_clicked", AdsType.Video);
        Assert.Equal(before, p.GetThingCount("3001") + p.Money);
        foreach (var row in new[] { "video", "inter" })
        {
            // left runs 2, 1, 0, -1, so each row is clicked four times: the first three grant an
            // item or money and show 2, 1 and 0 left, and the fourth grants nothing and still
            // shows 0.
            for (int left = 2; left >= -1; left--)
            {
                int items = p.GetThingCount("3001") + p.GetThingCount("3003"), money = p.Money;
                Engine.Click(row + "/use");
                Engine.Wait(0.1f);
                Assert.Equal(left >= 0, p.GetThingCount("3001") + p.GetThingCount("3003") == items + 1 || p.Money > money);
                Assert.Contains(row + "/num: " + System.Math.Max(left, 0) + " left", Engine.Screen());
            }
            // With no views left, the row's button reads "Watch (off)".
            Assert.Contains(row + "/use] Watch (off)", Engine.Screen());
        }
        Harness.Relaunch();
        Assert.Equal(0, App.Data.GetAdsTimes(AdsType.Video));
        Assert.Equal(0, App.Data.GetAdsTimes(AdsType.Inter));
    }

    static int Interstitials()
    {
        return Harness.Logs.Count(l => l == "admob: interstitial shown");
    }

    static void Die(int power)
    {
        var g = Play.Game;
        g.player.AddPower(power);
        // The age is set one short of the lifespan, so the next round ends the life and shows
        // UIResult.
        g.player.Age = g.player.life - 1;
        Play.Round("1");
        Assert.True(App.UI.IsShowing("UIResult"));
    }

    [Fact]
    public void TheInterstitialNeedsMaxAdsScoreAndWaitsInterAdSec()
    {
        Play.Start();
        // Traced: a high score alone shows no interstitial; after the stored score reaches
        // interAdMinLevel, a zero score shows none, a maxAdsScore shows one, an immediate repeat
        // shows no second, and after waiting interAdSec the next one shows.
        Die(App.Data.maxAdsScore);
        Assert.Equal(0, Interstitials());
        BaseDataSystem.SetScore(App.Data.interAdMinLevel, App.Data.modes[0].name);
        Engine.Click("UIResult/BtnReplay");
        Play.Close();
        Die(0);
        Assert.Equal(0, Interstitials());
        Engine.Click("UIResult/BtnReplay");
        Play.Close();
        Die(App.Data.maxAdsScore);
        Assert.Equal(1, Interstitials());
        Engine.Click("UIResult/BtnReplay");
        Play.Close();
        Die(App.Data.maxAdsScore);
        Assert.Equal(1, Interstitials());
        Engine.Wait(App.Data.interAdSec);
        Engine.Click("UIResult/BtnReplay");
        Play.Close();
        Die(App.Data.maxAdsScore);
        Assert.Equal(2, Interstitials());
    }

    [Fact]
    public void ResultShareCommentAndRankReportOfChangedScores()
    {
        Play.Start();
        Die(0);
        Engine.Click("UIResult/BtnShare");
        Shows("Not available yet.");
        // The share writes its image file even though the tip says sharing is not available.
        Assert.True(File.Exists(SDKSystem.PathShareImage));
        Engine.Click("UIResult/BtnScore2");
        // The score button opens the app URL with "&comment=1", which appears in the log as
        // OpenURL.
        Assert.Contains("OpenURL: " + SDKSystem.UrlApp + "&comment=1", Harness.Logs);
        SDKSystem.ReportRank();
        // ReportRank stores the game's score under last_score1 and leaves last_score0 at 0.
        Assert.Equal(Play.Game.Score, Framework.Record.Get("last_score1", 0));
        Assert.Equal(0, Framework.Record.Get("last_score0", 0));
    }
}
