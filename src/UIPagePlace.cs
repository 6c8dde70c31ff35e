/*
 * Shows the active GameSmall's place name and round, fills the place list with its place ids and
 * the role list with the place's roles, and opens the cure shop from the shop button. Init hooks
 * OnChange to three game events and Remove unhooks them, so each Init needs its matching Remove.
 */
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using System.Collections.Generic;

/// <summary>
/// Page of the current place and round: the places to travel to, the roles here and the shop.
/// </summary>
public class UIPagePlace : PageBase
{
    public TextCtrl textPlace, textRound;
    public ListCtrl places, roles;

    public override void OnActivate()
    {
        var game = (GameBase.active as GameSmall);
        textPlace.SetTextRaw(game.place.Name);
        textRound.SetTextFormat(game.round);
        places.UpdateData(new List<object>(game.placeIds.ToArray()));
        roles.UpdateData(new List<object>(game.place.roles.ToArray()));
    }

    public void OnBtnShop()
    {
        C.ShowShopCure();
    }

    void OnChange(object[] p)
    {
        // Events that arrive while the page is hidden are dropped, not queued.
        if (gameObject.activeInHierarchy)
            OnActivate();
    }

    protected override void Init()
    {
        base.Init();
        Common.OnEvent("next_round", OnChange);
        Common.OnEvent("role_set_appoint", OnChange);
        Common.OnEvent("role_set_power", OnChange);
    }

    protected override void Remove()
    {
        base.Remove();
        Common.OffEvent("next_round", OnChange);
        Common.OffEvent("role_set_appoint", OnChange);
        Common.OffEvent("role_set_power", OnChange);
    }
}
