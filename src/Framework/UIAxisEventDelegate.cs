using UnityEngine.EventSystems;

namespace Framework
{
    /// <summary>
    /// Move callback of EventTriggerListener.
    /// </summary>
    public delegate void UIAxisEventDelegate(AxisEventData eventData);
}
