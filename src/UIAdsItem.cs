/*
 * Shows one ad type's remaining use count and a button that plays the ad. The count is persisted
 * in App.Data. It is reloaded on init and at each game start, and is decremented when an ad event
 * arrives. Each decrement grants a random item. The button is enabled only while the SDK reports
 * the ad ready and uses remain. UpdateLogic polls readiness.
 */
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using UnityEngine.UI;

public class UIAdsItem : ListCtrlItem
{
    public AdsType adsType;

    public TextCtrl textNum;
    public Button btn;
    public TextCtrl textName;
    public string[] items;

    int curTimes = 0;
    bool ready = true;

    public UIAdsItem() { }

    /// <summary>
    /// Reacts only to changes. Becoming ready enables the button only if uses remain, and becoming
    /// unready always disables it.
    /// </summary>
    bool Ready
    {
        set
        {
            if (ready != value)
            {
                ready = value;
                if (ready)
                {
                    if (curTimes > 0)
                        btn.interactable = true;
                }
                else
                    btn.interactable = false;
            }
        }
        get { return ready; }
    }

    int CurTimes
    {
        get { return curTimes; }
        // Every assignment is written back to App.Data and refreshes the text and the button.
        set
        {
            curTimes = value;
            App.Data.SetAdsTimes(adsType, value);
            textNum.SetTextFormat(curTimes);
            btn.interactable = ready && curTimes > 0;
        }
    }

    public override void OnInit()
    {
        CurTimes = App.Data.GetAdsTimes(adsType);
        btn.interactable = curTimes > 0;
    }

    public override void OnSelect(string name)
    {
        if (name == "use")
        {
            SDKSystem.ShowAd(adsType);
        }
    }

    void OnGameStart(object[] p)
    {
        CurTimes = App.Data.GetAdsTimes(adsType);
    }

    /// <summary>
    /// Only interstitial ads of this item's own type consume a use when clicked.
    /// </summary>
    void OnAdsClicked(object[] p)
    {
        var t = (AdsType)p[0];
        if (t == adsType)
        {
            if (t == AdsType.Inter)
            {
                CurTimes = curTimes - 1;
                Reward();
            }
        }
    }

    /// <summary>
    /// The event arguments are not read; any item whose type is Video consumes a use.
    /// </summary>
    void OnAdsRewarded(object[] p)
    {
        if (adsType == AdsType.Video)
        {
            CurTimes = curTimes - 1;
            Reward();
        }
    }

    /// <summary>
    /// Each items entry is "tid" or "tid-count". Example: "x-3" adds 3 of x, and "x" adds 1.
    /// </summary>
    void Reward()
    {
        var index = Common.RandomValue(items.Length);
        var tids = items[index].Split('-');
        var game = (GameBase.active as GameSmall);
        var player = game.player;
        var num = tids.Length <= 1 ? 1 : tids[1].AsInt();
        var item = player.AddThing(tids[0], num);
        var msg = (2047).F(item.Data.Name(), num);
        EventLog.Good(msg, textName.t.text);
    }

    /// <summary>
    /// Paired with Remove, which unsubscribes the same three handlers.
    /// </summary>
    protected override void Init()
    {
        Common.OnEvent("ads_clicked", OnAdsClicked);
        Common.OnEvent("ads_rewarded", OnAdsRewarded);
        Common.OnEvent("game_start", OnGameStart);
    }

    protected override void Remove()
    {
        Common.OffEvent("ads_clicked", OnAdsClicked);
        Common.OffEvent("ads_rewarded", OnAdsRewarded);
        Common.OffEvent("game_start", OnGameStart);
    }

    protected override void UpdateLogic()
    {
        Ready = SDKSystem.IsAdsReady(adsType);
    }

}
