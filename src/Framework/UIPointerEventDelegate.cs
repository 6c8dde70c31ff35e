using UnityEngine.EventSystems;

namespace Framework
{
    /// <summary>
    /// Pointer callback of EventTriggerListener, PointerEvent and PointerClick.
    /// </summary>
    public delegate void UIPointerEventDelegate(PointerEventData eventData);
}
