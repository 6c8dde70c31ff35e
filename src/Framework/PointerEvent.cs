/*
 * Relays the five pointer callbacks (enter, exit, down, up, click) to public delegates, and each
 * is skipped while unassigned. It implements no drag, scroll or selection interfaces, so it never
 * becomes a drag target and drag events bubble past it to parent handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Framework
{
    public class PointerEvent : MonoBehaviour,
        IPointerEnterHandler, IPointerExitHandler,
        IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        /// <summary>
        /// Assigning with = replaces any earlier handler; += chains several.
        /// </summary>
        public UIPointerEventDelegate onPointerEnter;
        public UIPointerEventDelegate onPointerExit;
        public UIPointerEventDelegate onPointerDown;
        public UIPointerEventDelegate onPointerUp;
        public UIPointerEventDelegate onPointerClick;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (onPointerEnter != null)
            {
                onPointerEnter(eventData);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (onPointerExit != null)
            {
                onPointerExit(eventData);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (onPointerDown != null)
            {
                onPointerDown(eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (onPointerUp != null)
            {
                onPointerUp(eventData);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onPointerClick != null)
            {
                onPointerClick(eventData);
            }
        }
    }
}
