/*
 * Lets the user choose a sex, name and icon. Each sex change rerolls the icon for that sex.
 * Confirming saves all three to App.Data, hides the window and moves the guide on.
 */
using Framework;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogUserEdit : UIWindow
{
    public Dropdown sex;
    public InputField name;
    public Image head;

    string icon = null;

    public void OnBtnRandomIcon()
    {
        // Rerolls the icon for the currently selected sex.
        OnSex(sex.value);
    }

    public void OnBtnRandomName()
    {
        name.text = RoleSystem.active.RandomName;
    }

    public void OnBtnNeutral()
    {
        App.Data.UserName = name.text;
        App.Data.UserSex = sex.value;
        App.Data.UserIcon = icon;
        Hide();
        App.Data.NextGuide();
        App.Data.Guide2(UserGuideType.Guide1);
    }

    protected override void Active()
    {
        base.Active();
        var ss = new List<string>() { 2097.S(), 2098.S() };
        sex.AddOptions(ss);
        sex.onValueChanged.AddListener(OnSex);
        // Sets the value and calls the handler directly, so an icon is picked before any user
        // change.
        sex.value = 0; OnSex(0);
        name.text = RoleSystem.active.RandomName;
    }

    public override void OnHide()
    {
        // Emitted on every hide, whether or not the user confirmed.
        Common.EmitEvent("user_edit");
    }

    void OnSex(int i)
    {
        icon = RoleSystem.active.RandomIcon(i);
        head.sprite = Resources.Load<Sprite>("Texture/Icon/" + icon);
    }
}
