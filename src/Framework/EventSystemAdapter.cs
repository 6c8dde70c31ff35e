/*
 * Converts inchDragThreshold with Utility2d.I2P and writes the result, truncated to an int, as the
 * pixel drag threshold of the EventSystem on the same GameObject during Init.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Framework
{
    // 屏幕适配在Canvas上处理了，EventSystem不需要处理屏幕适配
    // 只需要处理drag的阈值。需要有一个独立的EventSystem
    public class EventSystemAdapter : BaseScript 
    {
        public float inchDragThreshold = 0.04375f;

        protected override void Init ()
        {
            base.Init ();
            EventSystem es = GetComponent<EventSystem>();
            es.pixelDragThreshold = (int)Utility2d.I2P(inchDragThreshold);
        }
    }
}
