/*
 * Lists the player's things of the selected tab type, with one of four flag sets per tab. The list
 * is rebuilt on activation, on tab change, and whenever a "role_set_thing" event concerns the
 * player and matches the current filter.
 */
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using System.Collections.Generic;
using UnityEngine;

public class UIPageBag : PageBase
{
    public ListCtrl list;

    public UIPageBag() : base() { }

    public override void OnActivate()
    {
        ShowType();
    }

    protected override void Init()
    {
        base.Init();
        Common.OnEvent("role_set_thing", OnRoleSetThing);
    }

    protected override void Remove()
    {
        base.Remove();
        Common.OffEvent("role_set_thing", OnRoleSetThing);
    }

    void OnRoleSetThing(object[] args)
    {
        var role = (Role)args[0];
        var thing = (Thing)args[1];
        var game = (GameBase.active as GameSmall);
        // Type values are flags, so any overlap with the current filter triggers a rebuild.
        if (game.player == role && (thing.type & currentType) != 0)
            ShowType();
    }

    Thing.ThingType currentType = Thing.ThingType.AllExceptSkill;
    public void OnTab(int i)
    {
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "155");
        // An index outside 0 to 3 falls back to all but skills.
        Thing.ThingType t = Thing.ThingType.AllExceptSkill;
        switch (i)
        {
            case 0: t = Thing.ThingType.AllExceptSkill; break;
            case 1: t = Thing.ThingType.Equipment; break;
            case 2: t = Thing.ThingType.Special; break;
            case 3: t = Thing.ThingType.RoleState; break;
        }
        currentType = t;
        ShowType();
    }

    void ShowType()
    {
        var game = (GameBase.active as GameSmall);
        var things = game.player.GetThings(currentType);
        // The list is sorted by type first. Equipment then goes by param1 descending, because p1
        // comes from b. Role states go by param5 ascending. Ties fall back to the numeric tid.
        // Example: equipment with param1 3 and 5 gives 5 - 3 > 0, so the one with 5 comes first.
        things.Sort((a, b) =>
        {
            if (a.type != b.type)
                return a.type - b.type;
            int p1 = 0, p2 = 0;
            if (a.type == Thing.ThingType.Equipment)
            {
                p1 = b.Data["param1"].AsInt();
                p2 = a.Data["param1"].AsInt();
            }
            else if (a.type == Thing.ThingType.RoleState)
            {
                p1 = a.Data["param5"].AsInt();
                p2 = b.Data["param5"].AsInt();
            }
            if (p1 != p2)
                return p1 - p2;
            return a.tid.AsInt() - b.tid.AsInt();
        });
        list.UpdateData(new List<object>(things.ToArray()));
    }
    
    void OnEnable()
    {
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "150");
        // This hides BaseScript's OnEnable, so the page activation is started here.
        Enable(true);
    }
}
