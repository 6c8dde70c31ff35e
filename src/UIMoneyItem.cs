/*
 * Shows the stored DataSystem balance, with buy and import actions. It refreshes on update and on
 * every "pay_money" event. The count text is hidden and the import button disabled while the
 * balance is zero.
 */
using Framework;
using UnityEngine.UI;

public class UIMoneyItem : ListCtrlItem
{
    public TextCtrl textNum;
    public Button btnImport;

    public override void OnInit()
    {
        // Init hides bg/use and this shows it again, so it appears only once data is set. A
        // missing child throws, and the exception is swallowed.
        try
        {
            transform.Find("bg/use").gameObject.SetActive(true);
            transform.Find("bg/desc").gameObject.SetActive(true);
        }
        catch (System.Exception) { }
        int money = DataSystem.Money;
        textNum.gameObject.SetActive(money > 0);
        btnImport.interactable = money > 0;
        if (money > 0)
        {
            textNum.SetTextFormat(money);
        }
    }

    public override void OnUpdate()
    {
        OnInit();
    }

    public override void OnSelect(string name)
    {
        if (name == "buy")
        {
            C.BuyMoney();
        }
        else if (name == "use" && DataSystem.Money > 0)
        {
            C.ImportMoney();
        }
    }

    void OnPayMoney(object[] args)
    {
        OnInit();
    }

    protected override void Init()
    {
        base.Init();
        Common.OnEvent("pay_money", OnPayMoney);
        try
        {
            transform.Find("bg/use").gameObject.SetActive(false);
        }
        catch (System.Exception) { }
    }

    protected override void Remove()
    {
        base.Remove();
        Common.OffEvent("pay_money", OnPayMoney);
    }
}
