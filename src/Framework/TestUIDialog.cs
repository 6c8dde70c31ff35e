/*
 * Each activation opens a one-button dialog; pressing it shows a tip and a two-button dialog,
 * where Cancel calls Active again to restart the chain and OK only shows a tip.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Framework
{
    public class TestUIDialog : BaseScript
    {
        protected override void Active ()
        {
            base.Active ();
            UIDialog.ShowDialog1 ("test ShowDialog1", "tip", "OK", () => {
                UITip.ShowTip("this is a test!");
                UIDialog.ShowDialog2 ("test ShowDialog2", "tip", "Cancel", () => {
                    Active ();
                    UITip.ShowTip("this is a cancel!");
                }, "OK", () => {
                    UITip.ShowTip("this is an ok!");
                });
            });
        }
    }
}
