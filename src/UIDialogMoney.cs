/*
 * Moves money from the balance stored in DataSystem into the active game's player. The amount is
 * kept between zero and that balance, in steps of ten or by typed input, and starts at 1000. On
 * confirm, it emits "pay_money" so views showing the balance can refresh.
 */
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogMoney : UIDialog
{
    public Image icon;
    public TextCtrl textMoney;
    public InputField input;

    int useMoney = 0;

    public int UseMoney
    {
        get { return useMoney; }
        set
        {
            // Example: with a balance of 400, the starting 1000 is shown as 400.
            useMoney = Mathf.Clamp(value, 0, DataSystem.Money);
            input.text = useMoney.ToString();
        }
    }

    public void OnBtnSub()
    {
        UseMoney -= 10;
    }

    public void OnBtnAdd()
    {
        UseMoney += 10;
    }

    void OnEndEdit(string value)
    {
        int v = 0;
        if (int.TryParse(value, out v))
        {
            UseMoney = v;
        }
        else
        {
            input.text = useMoney.ToString();
        }
    }

    protected override void Active()
    {
        base.Active();
        var json = App.Config.GetJson("thing", Thing.moneyId);
        var iconUrl = json["icon"].AsString();
        this.icon.sprite = Resources.Load<Sprite>("Texture/Icon/" + iconUrl);
    }

    public override void OnShow()
    {
        base.OnShow();
        textMoney.SetTextFormat(DataSystem.Money);
        UseMoney = 1000;
    }

    protected override void Init()
    {
        base.Init();
        input.onEndEdit.AddListener(OnEndEdit);
        onBtnPositive = () =>
        {
            // Re-clamped in case the balance changed after the amount was set.
            useMoney = Mathf.Clamp(useMoney, 0, DataSystem.Money);
            if (useMoney > 0)
            {
                DataSystem.Money -= useMoney;
                var game = (GameBase.active as GameSmall);
                game.player.Money += useMoney;

                Common.EmitEvent("pay_money");
                UITip.ShowTip((2093).F(useMoney));
            }
        };
    }
}
