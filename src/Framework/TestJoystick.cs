/*
 * Test script that shows one joystick from a list at a time and moves a transform on each logic
 * update by the shared axis values.
 */
using UnityEngine;

namespace Framework
{
    public class TestJoystick : BaseScript
    {
        public Transform role;
        public GameObject[] joysticks;
        public int curJoystick;

        public void OnBtnSwitch()
        {
            joysticks[curJoystick].gameObject.SetActive(false);
            // Wraps around: with three joysticks, index 2 goes back to 0.
            curJoystick = (curJoystick + 1) % joysticks.Length;
            ShowJoystick();
        }

        protected override void Active()
        {
            base.Active();
            ShowJoystick();
        }

        protected override void UpdateLogic()
        {
            base.UpdateLogic();
            float inc = 0.5f;
            // Scales each axis by 0.5 and moves in the role's local space.
            role.Translate(Common.AxisX * inc, Common.AxisY * inc, 0);
        }

        void ShowJoystick()
        {
            for (int i = 0; i < joysticks.Length; ++i)
            {
                joysticks[i].SetActive(i == curJoystick);
            }
        }
    }
}
