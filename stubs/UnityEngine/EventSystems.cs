// Stand-in for UnityEngine.EventSystems (Unity engine): the handler interfaces, event data, and an
// EventSystem that delivers pointer events up the hierarchy to the first handler, as Unity's input
// module does, with the pressed Selectable becoming the selected object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public class AbstractEventData
    {
        public bool used { get; private set; }

        public void Use()
        {
            used = true;
        }
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            currentInputModule = eventSystem;
        }

        /// <summary>
        /// Holds the event system itself; in Unity, currentInputModule is a property giving the
        /// event system's active BaseInputModule.
        /// </summary>
        internal EventSystem currentInputModule;
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
        public int clickCount { get; set; }
        /// <summary>
        /// Always null in this stub; in Unity it is the event camera of the raycaster hit on press,
        /// which is null for screen-space overlay canvases.
        /// </summary>
        public Camera pressEventCamera { get { return null; } }
    }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public int pixelDragThreshold = 10;
        GameObject selected;
        int clickCount;

        public GameObject currentSelectedGameObject
        {
            get { return selected ? selected : null; }
        }

        void OnEnable()
        {
            if (current == null)
            {
                current = this;
            }
        }

        void OnDisable()
        {
            // Disabling the current system leaves current null here; Unity keeps a list of enabled
            // event systems, and current becomes the next one still enabled.
            if (current == (object)this)
            {
                current = null;
            }
        }

        public void SetSelectedGameObject(GameObject go)
        {
            // There is no selection guard here; Unity logs an error and ignores a call made while
            // a select or deselect is still being sent.
            if (go == selected)
            {
                return;
            }
            var data = new BaseEventData(this);
            var old = selected;
            selected = go;
            if (old)
            {
                Each<IDeselectHandler>(old, h => h.OnDeselect(data));
            }
            if (go)
            {
                Each<ISelectHandler>(go, h => h.OnSelect(data));
            }
        }

        /// <summary>The object under the pointer and its ancestors that draw something, front-most first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            // Unity asks every active raycaster for hits at eventData.position and sorts them;
            // this stub ignores the position and lists only the given object and those of its
            // ancestors that carry a Graphic.
            for (var t = eventData.pointerCurrentRaycast.gameObject ? eventData.pointerCurrentRaycast.gameObject.transform : null; t != null; t = t.parent)
            {
                if (t.GetComponent<UI.Graphic>() != null)
                {
                    raycastResults.Add(new RaycastResult { gameObject = t.gameObject });
                }
            }
        }

        /// <summary>The first object from go upward with a live component implementing T.</summary>
        public static GameObject GetEventHandler<T>(GameObject go)
        {
            for (var t = go ? go.transform : null; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponents<T>().Any(h => Live(h)))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        static bool Live(object h)
        {
            return !(h is Behaviour b) || b.isActiveAndEnabled;
        }

        static void Each<T>(GameObject go, Action<T> call)
        {
            if (!go)
            {
                return;
            }
            foreach (var h in go.GetComponents<T>().Where(h => Live(h)).ToArray())
            {
                try
                {
                    call(h);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static GameObject Hierarchy<T>(GameObject go, Action<T> call)
        {
            var target = GetEventHandler<T>(go);
            Each(target, call);
            return target;
        }

        PointerEventData Data(GameObject over, Vector2 pos)
        {
            return new PointerEventData(this) { position = pos, pressPosition = pos, pointerCurrentRaycast = new RaycastResult { gameObject = over }, eligibleForClick = true };
        }

        /// <summary>A press and release on go without moving, as a tap.</summary>
        public void Click(GameObject go)
        {
            var e = Press(go, Vector2.zero);
            Release(e, go);
        }

        PointerEventData Press(GameObject go, Vector2 pos)
        {
            var e = Data(go, pos);
            // Only the first object up the hierarchy with an enter handler gets OnPointerEnter
            // here; Unity's input module sends it to every object from the hit one up to the
            // common root with the previous enter target.
            e.pointerEnter = Hierarchy<IPointerEnterHandler>(go, h => h.OnPointerEnter(e)) ?? go;
            if (GetEventHandler<ISelectHandler>(go) != selected)
            {
                SetSelectedGameObject(null);
            }
            var press = Hierarchy<IPointerDownHandler>(go, h => h.OnPointerDown(e)) ?? GetEventHandler<IPointerClickHandler>(go);
            e.pointerPress = press;
            e.rawPointerPress = go;
            // Counts up on every press for the life of this system; Unity's input module resets
            // clickCount to 1 unless the press hits the same object within 0.3 seconds of the last
            // one.
            e.clickCount = ++clickCount;
            e.pointerDrag = GetEventHandler<IDragHandler>(go);
            if (e.pointerDrag)
            {
                Each<IInitializePotentialDragHandler>(e.pointerDrag, h => h.OnInitializePotentialDrag(e));
            }
            return e;
        }

        void Release(PointerEventData e, GameObject over)
        {
            Each<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
            var clickHandler = GetEventHandler<IPointerClickHandler>(over);
            if (e.pointerPress == clickHandler && e.eligibleForClick && clickHandler)
            {
                Each<IPointerClickHandler>(clickHandler, h => h.OnPointerClick(e));
            }
            else if (e.pointerDrag && e.dragging)
            {
                Hierarchy<IDropHandler>(over, h => h.OnDrop(e));
            }
            if (e.pointerDrag && e.dragging)
            {
                Each<IEndDragHandler>(e.pointerDrag, h => h.OnEndDrag(e));
            }
            Each<IPointerExitHandler>(e.pointerEnter, h => h.OnPointerExit(e));
        }

        /// <summary>Press on go, move by (dx, dy) in `steps` moves with a frame between, release.</summary>
        public void Drag(GameObject go, float dx, float dy, int steps, Action frame)
        {
            var e = Press(go, Vector2.zero);
            frame();
            for (int i = 1; i <= steps; i++)
            {
                var pos = new Vector2(dx * i / steps, dy * i / steps);
                e.delta = pos - e.position;
                e.position = pos;
                if (!e.dragging && e.pointerDrag && (pos - e.pressPosition).sqrMagnitude >= pixelDragThreshold * pixelDragThreshold)
                {
                    Each<IBeginDragHandler>(e.pointerDrag, h => h.OnBeginDrag(e));
                    e.dragging = true;
                }
                if (e.dragging && e.pointerDrag)
                {
                    if (e.pointerPress != e.pointerDrag)
                    {
                        Each<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
                        e.eligibleForClick = false;
                        e.pointerPress = null;
                    }
                    Each<IDragHandler>(e.pointerDrag, h => h.OnDrag(e));
                }
                frame();
            }
            Release(e, go);
        }
    }
}
