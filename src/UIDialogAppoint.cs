/*
 * Fills a dialog from a role: name, icon, power, place name and the list of things it holds. The
 * two wrappers then differ only in the positive button's label key, and each has that button call
 * the given callback. The negative button is set with empty text and no callback.
 */
using Framework;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogAppoint : UIDialog
{
    public ListCtrl list;
    public Image icon;
    public TextCtrl textPower;
    public TextCtrl textPlace;

    public static UIDialogAppoint ShowRole(Role role)
    {
        var d = App.UI.Show("UIDialogAppoint") as UIDialogAppoint;
        d.Title = role.Data.Name();
        d.icon.sprite = Resources.Load<Sprite>("Texture/Icon/" + role.Data["icon"].AsString());
        d.textPower.SetTextFormat(role.Power);
        var placeData = App.Config.GetJson("place", role.Data["place"].AsString());
        d.textPlace.SetTextRaw(placeData.Name());
        var things = role.GetThings();
        d.list.UpdateData(new List<object>(things.ToArray()));
        return d;
    }

    public static UIDialogAppoint ShowAppoint(Role role, VoidDelegate cb)
    {
        var d = ShowRole(role);
        d.SetNegativeButton(string.Empty, null);
        d.SetPositiveButton(2004, cb);
        return d;
    }

    public static UIDialogAppoint ShowAppointed(Role role, VoidDelegate cb)
    {
        var d = ShowRole(role);
        d.SetNegativeButton(string.Empty, null);
        d.SetPositiveButton(2007, cb);
        return d;
    }

}
