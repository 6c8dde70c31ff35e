/*
 * Debug harness: writes each slide value, or "double click", into UIDebug.Flag0 from the assigned
 * SlideCtrl's events.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Framework
{
	public class TestSlideCtrl : BaseScript
	{
		public SlideCtrl slideCtrl;

		protected override void Init ()
		{
			base.Init ();
			slideCtrl.onSlide.AddListener (d => {
				UIDebug.Flag0 = d.ToString ();
			});
			slideCtrl.onDoubleClick.AddListener (() => {
				UIDebug.Flag0 = "double click";
			});
		}
	}
}
