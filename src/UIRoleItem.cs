using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;

/// <summary>
/// One role at the current place with its power; `appoint` and `fight` confirm in the appoint
/// dialog first.
/// </summary>
public class UIRoleItem : ListCtrlItem
{
    public TextCtrl name, power;

    public override void OnInit()
    {
        var role = data as Role;
        name.SetTextRaw(role.Name);
        power.SetTextFormat(role.Power);
    }

    public override void OnSelect(string name)
    {
        var role = data as Role;
        var player = (GameBase.active as GameSmall).player;
        if (name == "appoint")
        {
            UIDialogAppoint.ShowAppoint(role, () =>
            {
                // A refusal comes back as its text.
                var result = player.Appoint(role);
                if (result.Length > 0)
                    UITip.ShowTip(result);
            });
        }
        else if (name == "fight")
        {
            UIDialogAppoint.ShowAppointed(role, () =>
            {
                player.Fight(role);
            });
        }
    }
}
