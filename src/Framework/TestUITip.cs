/*
 * Button handler shows the inspector-set text as a tip.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Framework
{
    public class TestUITip : BaseScript
    {
        public string text = "this is tip!";
        public void OnBtnTip()
        {
            UITip.ShowTip(text);
        }
    }
}
