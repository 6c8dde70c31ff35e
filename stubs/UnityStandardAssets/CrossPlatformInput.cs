// Stand-in for Unity Standard Assets' CrossPlatformInput (mobile back end): virtual axes and
// buttons, with a button's down and up seen in the one frame after they happened.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();
        static Dictionary<string, VirtualButton> buttons = new Dictionary<string, VirtualButton>();

        public class VirtualAxis
        {
            public string name { get; private set; }
            public float GetValue { get; private set; }

            public VirtualAxis(string name)
            {
                this.name = name;
            }

            public void Update(float value)
            {
                GetValue = value;
            }

            public void Remove()
            {
                UnRegisterVirtualAxis(name);
            }
        }

        class VirtualButton
        {
            public bool pressed;
            public int downFrame = -5;
            public int upFrame = -5;
        }

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (axes.ContainsKey(axis.name))
            {
                Debug.LogError("There is already a virtual axis named " + axis.name + " registered.");
                return;
            }
            axes[axis.name] = axis;
        }

        public static void UnRegisterVirtualAxis(string name)
        {
            axes.Remove(name);
        }

        /// <summary>
        /// An axis that was never registered reads 0 here and stays unregistered, while the
        /// Standard Assets mobile back end registers it on the first read before returning its 0.
        /// </summary>
        public static float GetAxis(string name)
        {
            return axes.TryGetValue(name, out var a) ? a.GetValue : 0f;
        }

        static VirtualButton Button(string name)
        {
            if (!buttons.TryGetValue(name, out var b))
            {
                b = new VirtualButton();
                buttons[name] = b;
            }
            return b;
        }

        public static void SetButtonDown(string name)
        {
            var b = Button(name);
            if (!b.pressed)
            {
                b.pressed = true;
                b.downFrame = Time.frameCount;
            }
        }

        public static void SetButtonUp(string name)
        {
            var b = Button(name);
            if (b.pressed)
            {
                b.pressed = false;
                b.upFrame = Time.frameCount;
            }
        }

        public static bool GetButton(string name)
        {
            return Button(name).pressed;
        }

        /// <summary>True in the one frame that follows the press, as the mobile back end counts it.</summary>
        public static bool GetButtonDown(string name)
        {
            return Button(name).downFrame == Time.frameCount - 1;
        }

        public static bool GetButtonUp(string name)
        {
            return Button(name).upFrame == Time.frameCount - 1;
        }
    }

    /// <summary>An inspector-named virtual button that presses and releases through the manager.</summary>
    public class ButtonHandler : MonoBehaviour
    {
        public string Name;

        public void SetDownState()
        {
            CrossPlatformInputManager.SetButtonDown(Name);
        }

        public void SetUpState()
        {
            CrossPlatformInputManager.SetButtonUp(Name);
        }
    }
}

namespace UnityStandardAssets.Utility
{
    /// <summary>Only the namespace is used (a using directive).</summary>
    internal static class NamespaceMarker
    {
    }
}
