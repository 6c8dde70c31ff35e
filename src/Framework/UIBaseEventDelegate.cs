using UnityEngine.EventSystems;

namespace Framework
{
    /// <summary>
    /// Select, submit and cancel callback of EventTriggerListener.
    /// </summary>
    public delegate void UIBaseEventDelegate(BaseEventData eventData);
}
