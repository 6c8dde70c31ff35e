/*
 * A ScrollRect that, when dispatchDrag is set, scrolls only if the first drag delta runs along an
 * axis it scrolls. Otherwise it hands the drag to another object under the pointer and points
 * pointerDrag at it, so the rest of the drag's events go there too.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

namespace Framework
{
    public class ScrollRectDispatch : ScrollRect
    {
        public bool dispatchDrag = true;

        public override void OnBeginDrag(PointerEventData eventData)
        {
            if (dispatchDrag)
            {
                var delta = eventData.delta;
                // Ties count as vertical, so a delta of (3, 3) or (0, 0) is handled as a vertical
                // drag.
                bool isVertical = Mathf.Abs(delta.y) >= Mathf.Abs(delta.x);
                if ((isVertical && vertical)
                    || (!isVertical && horizontal))
                {
                    base.OnBeginDrag(eventData);
                }
                else
                {
                    var dragObject = EventTriggerListener.GetDragGameObjectExcept(eventData, gameObject);
                    // pointerDrag is assigned even when no object was found, so this ScrollRect
                    // stops receiving this drag either way.
                    eventData.pointerDrag = dragObject;

                    if (dragObject)
                    {
                        var handlers = dragObject.GetComponents<IBeginDragHandler>();
                        foreach (var handler in handlers)
                        {
                            handler.OnBeginDrag(eventData);
                        }
                    }
                }
            }
            else
            {
                base.OnBeginDrag(eventData);
            }
        }
    }
}
