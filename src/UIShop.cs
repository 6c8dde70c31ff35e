using Framework;
using System.Collections.Generic;

/// <summary>
/// Shop window listing every thing with a price.
/// </summary>
public class UIShop : UIWindow
{
    public ListCtrl list;

    public override void OnShow()
    {
        var tids = new List<object>();
        foreach (var pair in App.Config.GetJson("thing"))
        {
            if (((JsonObject)pair.Value)["price"].AsInt() > 0)
                tids.Add(pair.Key);
        }
        list.UpdateData(tids);
    }
}
