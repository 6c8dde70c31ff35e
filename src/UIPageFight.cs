/*
 * Lists the player's scheduled fights, with the earliest round first. A tip is shown when there
 * are none. The player's power is displayed, set on activation and updated through
 * "role_set_power" events.
 */
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using UnityEngine;

public class UIPageFight : PageBase
{
    public ListCtrl list;
    public GameObject tip;
    public TextCtrl textPower;

    public UIPageFight() : base() { }

    public override void OnActivate()
    {
        var game = (GameBase.active as GameSmall);
        var recs = game.player.GetAppointsExcept();
        recs.Sort((a, b) => a.round - b.round);
        list.UpdateData(new System.Collections.Generic.List<object>(recs.ToArray()));
        // ItemCount is read after UpdateData, so it reflects the new list.
        tip.SetActive(list.ItemCount == 0);
        textPower.SetTextFormat(game.player.Power);
    }

    void OnUpdatePower(object[] p)
    {
        var role = (Role)p[0];
        var game = GameBase.active as GameSmall;
        // Power events for roles other than the player are ignored.
        if (role == game.player)
            textPower.SetTextFormat(game.player.Power);
    }

    protected override void Init()
    {
        base.Init();
        Common.OnEvent("role_set_power", OnUpdatePower);
    }

    protected override void Remove()
    {
        base.Remove();
        Common.OffEvent("role_set_power", OnUpdatePower);
    }
    
    void OnEnable()
    {
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "151");
        // This hides BaseScript's OnEnable, so the page activation is started here.
        Enable(true);
    }
}
