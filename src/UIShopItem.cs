using Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One thing for sale with its price; `buy` opens the buy dialog.
/// </summary>
public class UIShopItem : ListCtrlItem
{
    public Image icon;
    public TextCtrl name, price;

    public override void OnInit()
    {
        var thing = App.Config.GetJson("thing", (string)data);
        icon.sprite = Resources.Load<Sprite>("Texture/Icon/" + thing["icon"].AsString());
        name.SetTextRaw(thing.Name());
        price.SetTextFormat((int)(thing["price"].AsInt() * Thing.moneyRatio));
    }

    public override void OnSelect(string name)
    {
        if (name == "buy")
            C.BuyThings((string)data);
    }
}
