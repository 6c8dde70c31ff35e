/*
 * Buys a quantity of one thing, whose id comes in as the dialog's Param, with the active player's
 * money. The quantity is kept between zero and what the player can afford, through buttons or
 * typed input. On confirm, the money is taken, the things are added and usable ones are used at
 * once.
 */
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogBuy : UIDialog
{
    public Image icon;
    public TextCtrl textMoney;
    public InputField input;
    public TextCtrl textName, textDesc;
    public int stepNum = 1;

    private Role player;
    private JsonObject data;
    private int num = 0;
    private string buyThingId;

    /// <summary>
    /// Config price scaled by Thing.moneyRatio and truncated to an int.
    /// </summary>
    public int Price { get { return (int)(data["price"].AsInt() * Thing.moneyRatio); } }
    /// <summary>
    /// Integer division. Example: money 250 and price 60 give 4.
    /// </summary>
    public int MaxNum { get { return player.Money / Price; } }

    public int Num
    {
        get { return num; }
        set
        {
            // Example: with MaxNum 4, setting 10 stores 4 and shows "4".
            num = Mathf.Clamp(value, 0, MaxNum);
            input.text = num.ToString();
        }
    }

    public void OnBtnSub()
    {
        Num -= stepNum;
    }

    public void OnBtnAdd()
    {
        Num += stepNum;
    }

    void OnEndEdit(string value)
    {
        int v = 0;
        if (int.TryParse(value, out v))
        {
            Num = v;
        }
        else
        {
            // Non-numeric input is replaced by the last valid quantity.
            input.text = num.ToString();
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        buyThingId = Param;
        var game = (GameBase.active as GameSmall);
        player = game.player;
        data = App.Config.GetJson("thing", buyThingId);
        var iconName = data["icon"].AsString();
        this.icon.sprite = Resources.Load<Sprite>("Texture/Icon/" + iconName);
        textName.SetTextRaw(data.Name());
        textDesc.SetTextRaw(data.Desc());
        textMoney.SetTextFormat(player.Money);
        Num = 1;
    }

    protected override void Init()
    {
        base.Init();
        input.onEndEdit.AddListener(OnEndEdit);
        onBtnPositive = () =>
        {
            // Re-clamped because the player's money can change while the dialog is open.
            num = Mathf.Clamp(num, 0, MaxNum);
            if (num > 0)
            {
                player.Money -= num * Price;
                // 买东西扣钱先不需要log
                EventLog.Begin();
                player.AddThing(buyThingId, num);
                var count = player.GetThingCount(buyThingId);
                // Uses at most as many as were just bought, even if more of this thing are already
                // held.
                count = Mathf.Min(count, num);
                for (int i = 0; i < count; ++i) // 部分物品有额外效果，需要减去
                {
                    var t = player.GetThingByTid(buyThingId);
                    if (t.CanUse)
                        t.Use();
                }
                EventLog.End();

                Common.EmitEvent("pay_money");
                UITip.ShowTip(3063.F(data.Name(), num));
            }
            else
            {
                C.MoreMoney();
            }
        };
    }
}
