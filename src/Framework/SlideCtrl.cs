/*
 * Turns pointer press and release pairs into gestures, with a PointerEvent component wired in
 * Init. A second press within doubleClickTimeout of the first fires onDoubleClick. A release far
 * enough from its press fires onSlide with the dominant direction.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Framework
{
    //slip gesture can be used for other controllers
    public class SlideCtrl : BaseCtrl {
        [System.Serializable]
        public class SlideEvent: UnityEngine.Events.UnityEvent<Utility2d.Direction4>{ //can not be expose in inspector, so define a new one
        }

        public UnityEngine.Events.UnityEvent onDoubleClick;
        /// <summary>
        /// Squared screen distance, so 100 means 10 pixels.
        /// </summary>
        public float slideMinDistance2 = 100f;  //lower distance would be regarded as a click
        public float doubleClickTimeout = 0.2f;
        public SlideEvent onSlide;
        
        Vector2 startPos;
        int clickCount;
        //------------------
        void OnPointerDown(PointerEventData eventData) {
            startPos = eventData.position;
            
            // The first press starts the reset timer. A second press before it fires counts as a
            // double click, and the timer is cancelled.
            clickCount++;
            if (clickCount == 2) {
                if (onDoubleClick != null) {
                    onDoubleClick.Invoke();
                }
                CancelInvoke("ResetClickCount");
            } else if (!IsInvoking("ResetClickCount")){
                Invoke("ResetClickCount", doubleClickTimeout);
            }
        }

        void OnPointerUp(PointerEventData eventData) {
            // The release of the second press resets the count and is not treated as a slide.
            if (clickCount >= 2) {   //double-click
                clickCount = 0;
                return;
            }

            Vector2 endPos = eventData.position;
            
            Vector2 d = endPos - startPos;
            float d2 = d.sqrMagnitude;
            if (d2 >= slideMinDistance2) {
                // Ties count as horizontal, so a move of (30, −30) gives Right.
                bool horizontal = Mathf.Abs(d.x) >= Mathf.Abs(d.y);
                Utility2d.Direction4 dir = Utility2d.Direction4.None;
                if (horizontal) {
                    dir = d.x >= 0 ? Utility2d.Direction4.Right : Utility2d.Direction4.Left;
                } else {
                    dir = d.y >= 0 ? Utility2d.Direction4.Up : Utility2d.Direction4.Down;
                }
                if (onSlide != null) {
                    onSlide.Invoke(dir);
                }
            }
        }

        void ResetClickCount() {
            clickCount = 0;
        }
        
        //------------------
        protected override void Init() {
            base.Init();
            PointerEvent evt = gameObject.AddComponent<PointerEvent>();

            evt.onPointerDown = OnPointerDown;
            evt.onPointerUp = OnPointerUp;
        }
    }
}
