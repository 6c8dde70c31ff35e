/*
 * Forwards pointer clicks on its GameObject to onPointerClick, and does nothing while no delegate
 * is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Framework
{
    public class PointerClick : MonoBehaviour, IPointerClickHandler
    {
        public UIPointerEventDelegate onPointerClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onPointerClick != null)
            {
                onPointerClick(eventData);
            }
        }
    }
}
