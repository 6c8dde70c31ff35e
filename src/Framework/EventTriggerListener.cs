/*
 * Relays every UnityEngine.EventSystems callback a UI element can receive to a public delegate,
 * and each handler does nothing while its delegate is unassigned. Drag handling is the exception:
 * when a press may become a drag, OnInitializePotentialDrag rewrites eventData.pointerDrag, so the
 * drag sequence goes to the GameObject chosen by onGetDrag or by the raycast search in
 * GetDragGameObjectExcept. Because the component implements IDragHandler, the input module picks
 * it as the initial drag target, which makes this redirect possible.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Framework
{
    // 放在可点击的UI组件上，接收UI的基本事件回调
    public class EventTriggerListener : MonoBehaviour,
    IPointerEnterHandler, IPointerExitHandler,
    IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
    IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler,
    IDropHandler,
    IScrollHandler,
    IUpdateSelectedHandler, ISelectHandler, IDeselectHandler,
    IMoveHandler, ISubmitHandler, ICancelHandler
    {
        /// <summary>
        /// Delegates are plain public fields, so assigning with = replaces any earlier handler; use
        /// += to chain several listeners.
        /// </summary>
        public UIPointerEventDelegate onPointerDown;
        public UIPointerEventDelegate onPointerEnter;
        public UIPointerEventDelegate onPointerExit;
        public UIPointerEventDelegate onPointerUp;
        public UIPointerEventDelegate onPointerClick;
        /// <summary>
        /// Invoked from OnScroll; the field keeps this spelling, and callers must use it as
        /// written.
        /// </summary>
        public UIPointerEventDelegate onSroll;
        /// <summary>
        /// Its return value replaces dispatchDrag for that press: false leaves pointerDrag as the
        /// input module set it, and true runs GetDragGameObject.
        /// </summary>
        public UICheckDragDelegate onInitializePotentialDrag;
        // Drag行为具体在触点下那个GameObject响应，默认是触点的直接GameObject。可以指定响应Drag的GameObject
        public UIGetDragDelegate onGetDrag;
        // ScrollView中会把所有Drag事件发给父节点ScrollView
        public UIPointerEventDelegate onBeginDrag;
        public UIPointerEventDelegate onDrag;
        public UIPointerEventDelegate onEndDrag;
        // 拖拽Objecta到Objectb，这个一般在被拖到GameObject上接收拖拽事件。
        public UIPointerEventDelegate onDrop;
        // 用于移动的回调。比如上下左右的移动
        public UIAxisEventDelegate onMove;
        // 用于确认
        public UIBaseEventDelegate onSubmit;
        // 用于取消操作，比如非确认行为。比如，上下左右以外的方式对图标选中后的取消选中
        public UIBaseEventDelegate onCancel;
        public UIBaseEventDelegate onSelect;
        public UIBaseEventDelegate onUpdateSelected;
        public UIBaseEventDelegate onDeselect;

        // 是否需要选中OnInitializePotentialDrag的返回值来判断是否需要执行GetDrag操作。默认情况下无法设置pointerDrag，不会处理beginDrag等拖拽事件。
        public bool dispatchDrag = true;

        /// <summary>
        /// Overwrites dispatchDrag on every call, so a later Get with the default argument turns
        /// dispatch back on for a listener that had it off.
        /// </summary>
        public static EventTriggerListener Get(GameObject go, bool dispatch = true)
        {
			EventTriggerListener listener = go.GetAddComponent<EventTriggerListener>();
            listener.dispatchDrag = dispatch;
            return listener;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if(onPointerDown != null)
            {
                onPointerDown(eventData);
            }
        }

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

        public void OnScroll(PointerEventData eventData)
        {
            if(onSroll != null)
            {
                onSroll(eventData);
            }
        }

        /// <summary>
        /// Finds the first GameObject below except in the raycast order that passes IsAncestorOf
        /// against except and has an IDragHandler component, or returns null. For hits [button,
        /// panel, list, backdrop] with except = button, the scan skips to button and then tests
        /// panel and list in turn. It stops at the first handler found, or at the first hit that
        /// fails IsAncestorOf, such as backdrop.
        /// </summary>
        public static GameObject GetDragGameObjectExcept(PointerEventData eventData, GameObject except = null)
        {
            GameObject dragGO = null;
            List<RaycastResult> results = new List<RaycastResult>();
            // RaycastAll fills results sorted front to back, which is the order the search relies
            // on.
            EventSystem.current.RaycastAll(eventData, results);
            bool exceptFound = false;
            for (int i = 0; i < results.Count; i++)
            {
                var go = results[i].gameObject;
                // Hits in front of except are ignored; only hits after it count.
                if (exceptFound)
                {
                    if (go.transform.IsAncestorOf(except.transform))
                    {
                        if (go.GetComponent<IDragHandler>() != null)
                        {
                            dragGO = go;
                            break;
                        }
                    }
                    else
                    {
                        // The first hit that fails IsAncestorOf ends the search, so objects
                        // further behind are never chosen.
                        break;
                    }
                }
                else
                {
                    // If except is null or is not hit, exceptFound stays false and the method
                    // returns null.
                    if (go == except)
                    {
                        exceptFound = true;
                    }
                }
            }
            return dragGO;
        }

        /// <summary>
        /// onGetDrag, when set, fully decides the result and may return null; otherwise the search
        /// starts after this listener's own GameObject so that a handler further up can take the
        /// drag.
        /// </summary>
        public virtual GameObject GetDragGameObject(PointerEventData eventData)
        {
            GameObject dragGO = null;
            if (onGetDrag != null)
            {
                dragGO = onGetDrag(eventData);
            }
            else
            {
                dragGO = GetDragGameObjectExcept(eventData, gameObject);
            }
            return dragGO;
        }

        /// <summary>
        /// The input module calls this after pressing. Assigning pointerDrag here decides which
        /// object receives the BeginDrag, Drag and EndDrag that follow, and a null assignment means
        /// no drag events are sent.
        /// </summary>
        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            bool dispatch = dispatchDrag;
            if (onInitializePotentialDrag != null)
            {
                dispatch = onInitializePotentialDrag(eventData);
            }
            if (dispatch)
            {
                // With the default search this hands drags to a handler such as a ScrollView, even
                // though this listener sits on the pressed object.
                eventData.pointerDrag = GetDragGameObject(eventData);
            }
        }

        /// <summary>
        /// Runs only while this GameObject is pointerDrag, that is, when the drag was not
        /// redirected elsewhere.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (onBeginDrag != null)
            {
                onBeginDrag(eventData);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (onDrag != null)
            {
                onDrag(eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (onEndDrag != null)
            {
                onEndDrag(eventData);
            }
        }

        /// <summary>
        /// Raised on the object under the pointer when a drag ends, not on the dragged object.
        /// </summary>
        public void OnDrop(PointerEventData eventData)
        {
            if (onDrop != null)
            {
                onDrop(eventData);
            }
        }

        /// <summary>
        /// Axis navigation such as arrow keys or a gamepad stick, routed to the selected object.
        /// </summary>
        public void OnMove(AxisEventData eventData)
        {
            if (onMove != null)
            {
                onMove(eventData);
            }
        }

        public void OnSubmit(BaseEventData eventData)
        {
            if (onSubmit != null)
            {
                onSubmit(eventData);
            }
        }

        public void OnCancel(BaseEventData eventData)
        {
            if (onCancel != null)
            {
                onCancel(eventData);
            }
        }

        public void OnSelect(BaseEventData eventData)
        {
            if (onSelect != null)
            {
                onSelect(eventData);
            }
        }

        /// <summary>
        /// The EventSystem sends this every frame to the selected object, so onUpdateSelected must
        /// be cheap.
        /// </summary>
        public void OnUpdateSelected(BaseEventData eventData)
        {
            if (onUpdateSelected != null)
            {
                onUpdateSelected(eventData);
            }
        }

        public void OnDeselect(BaseEventData eventData)
        {
            if (onDeselect != null)
            {
                onDeselect(eventData);
            }
        }
    }
}
