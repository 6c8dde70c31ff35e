/*
 * Test window that prints the selected object's name on button press and prints a message whenever
 * UpdateLogic sees Fire1 pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;

namespace FrameworkTest
{
	public class UITestCtrl : UIWindow
	{
		public void OnButtonCtrl()
		{
			print("this is " + UISystem.CurrentSelectedGameObject.name);
		}

		protected override void UpdateLogic ()
		{
			base.UpdateLogic ();
			if(Common.GetButtonDown("Fire1"))
			{
				print("Fire1 down");
			}
		}
	}
}
