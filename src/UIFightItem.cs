/*
 * List item for a scheduled fight record. It shows the role's name, power, icon and the rounds
 * left until the fight, or a fought marker once done. When the game reaches the scheduled round,
 * the fight runs as soon as the item is initialised. Otherwise the player starts it early from a
 * confirmation dialog.
 */
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using UnityEngine;
using UnityEngine.UI;

public class UIFightItem : ListCtrlItem
{
    public Image icon;
    public TextCtrl name, desc, num;
    public GameObject fighted, btn;

    public override void OnInit()
    {
        var record = data as RoleAppoint;
        var roleData = record.role.Data;
        name.SetTextRaw(roleData.Name());
        desc.SetTextFormat(record.role.Power);
        var game = (GameBase.active as GameSmall);
        var iconUrl = roleData["icon"].AsString();
        icon.sprite = Resources.Load<Sprite>("Texture/Icon/" + iconUrl);
        if (!record.Fighted)
        {
            // Example: record round 7 and game round 5 show 2. At 5 and 5 it shows 0 and the fight
            // starts.
            num.SetTextFormat(record.round - game.round);
            if (game.round >= record.round)
                Fight();
        }
        else
        {
            btn.SetActive(false);
            num.gameObject.SetActive(false);
            fighted.SetActive(true);
        }
    }

    /// <summary>
    /// Restores the unfought layout, because items are reused for other records.
    /// </summary>
    public override void OnReset()
    {
        btn.SetActive(true);
        num.gameObject.SetActive(true);
        fighted.SetActive(false);
    }

    public override void OnSelect(string name)
    {
        if (name == "fight")
        {
            var record = data as RoleAppoint;
            UIDialogAppoint.ShowAppointed(record.role, () =>
            {
                Fight();
            });
        }
    }

    /// <summary>
    /// The controls are switched to the fought state before the result decides whether the run
    /// continues.
    /// </summary>
    void Fight()
    {
        var game = (GameBase.active as GameSmall);
        var record = data as RoleAppoint;
        int result = game.player.FightAppointed(record);
        btn.SetActive(false);
        num.gameObject.SetActive(false);
        fighted.SetActive(true);
        // A result of zero (a win) means the run goes on; any other ends the game.
        if (result == 0)
            game.NextFight(false);
        else
            GameBase.active.GameOver("fight");
    }
}
