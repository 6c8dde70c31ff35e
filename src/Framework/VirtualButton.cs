/*
 * Presses and releases the CrossPlatformInput button named by the inherited Name, from UI events
 * or code. With a positive activateInterval, holding it down re-fires the press every interval
 * until SetUpState cancels the repeat.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Utility;

namespace Framework
{
	public class VirtualButton : ButtonHandler
	{
		/// <summary>
		/// 设置激活状态间隔时间，设置此时间后会以设定时间间隔不断切换激活状态直到设置时间为止，单位秒
		/// </summary>
		public float activateInterval;
		/// <summary>
		/// 设置按下状态，此方法可独立于EventTrigger使用
		/// </summary>
		public void SetDownState()
		{
			CrossPlatformInputManager.SetButtonDown(Name);
			if (activateInterval > 0) {
				InvokeRepeating("Activate", activateInterval, activateInterval);
			}
		}
		/// <summary>
		/// 设置放开状态，此方法可独立于EventTrigger使用
		/// </summary>
		public void SetUpState()
		{
			CrossPlatformInputManager.SetButtonUp(Name);
			if (activateInterval > 0) {
				CancelInvoke("Activate");
			}
		}

		/// <summary>
		/// Releasing and then pressing makes each repeat register as a new press.
		/// </summary>
		private void Activate() {
			CrossPlatformInputManager.SetButtonUp(Name);
			CrossPlatformInputManager.SetButtonDown(Name);
		}
	}
}
