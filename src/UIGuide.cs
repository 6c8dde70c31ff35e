/*
 * Moves the guide on when the window closes, but only from the Guide1 step.
 */
using Framework;
using UnityEngine;

public class UIGuide : UIWindow
{
    public UIGuide() : base() { }

    public override void OnHide()
    {
        if (App.Data.GuideStep == UserGuideType.Guide1)
        {
            App.Data.NextGuide();
        }
    }
}
