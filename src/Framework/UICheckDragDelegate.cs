using UnityEngine.EventSystems;

namespace Framework
{
    /// <summary>
    /// Answers whether a potential drag may go on to pick the dragged object.
    /// </summary>
    public delegate bool UICheckDragDelegate(PointerEventData eventData);
}
