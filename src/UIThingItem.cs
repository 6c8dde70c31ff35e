using Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One thing of a role with its count; the player's own things can be used (`use`) or, for
/// equipment, put on and taken off (`equip`).
/// </summary>
public class UIThingItem : ListCtrlItem
{
    public Image icon;
    public TextCtrl name, num;
    public GameObject use, equip, worn;

    public override void OnInit()
    {
        var thing = data as Thing;
        icon.sprite = Resources.Load<Sprite>("Texture/Icon/" + thing.Icon);
        name.SetTextRaw(thing.Name);
        num.SetTextRaw("x" + thing.count);
        var equipment = thing as Equipment;
        use.SetActive(thing.role.IsPlayer && thing.CanUse);
        equip.SetActive(thing.role.IsPlayer && equipment != null);
        worn.SetActive(equipment != null && equipment.IsOn);
    }

    public override void OnSelect(string name)
    {
        var thing = data as Thing;
        if (name == "use")
        {
            EventLog.Begin();
            thing.Use();
            EventLog.End();
        }
        else if (name == "equip")
        {
            thing.role.Equip(thing.id, !(thing as Equipment).IsOn);
            // Putting one piece on takes another off, so every row is drawn again.
            list.UpdateData();
        }
    }
}
