/*
 * Base behaviour for a window managed by App.UI. It owns an optional Canvas, whose sortingOrder
 * UISystem.UpdateOrder writes through SortingOrder, and open or close effects played on an
 * Animator. Show, Hide and IsShowing delegate to App.UI. A hide runs the close effect, then
 * OnHide, then destroys the window when closeWhenHide is set. ShowUI parses a semicolon-separated
 * command to switch to another window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using GeneralTypes;

namespace Framework
{
    public class UIWindow : BaseScript
    {
        public bool closeWhenHide;

        public string windowParam = string.Empty;

        protected Canvas canvas;
        protected Animator animator;
        public string openEffect = string.Empty;
        public string closeEffect = string.Empty;

        public string Name { get; set; }
        public string Param { get { return windowParam; } set { windowParam = value; } }

        public Canvas Canvas { get { return canvas; } }
        public int SortingOrder
        {
            get
            {
                // Requires the canvas created by AddCanvas; it is only created when
                // App.UI.WindowWithCanvas held during Init.
                return Canvas.sortingOrder;
            }
            set
            {
                Canvas.sortingOrder = value;
            }
        }

        public void MoveToFront()
        {
            // The sibling index feeds UpdateOrder's formula, so the last sibling gets the highest
            // order.
            transform.SetAsLastSibling();
            App.UI.UpdateOrder();
        }

        // 显示
        public void Show()
        {
            App.UI.Show(this);
        }
        public void Hide()
        {
            App.UI.Hide(this);
        }
        // 关闭，从ui系统销毁
        public void Close()
        {
            Destroy(gameObject);
        }
        // 是否显示
        public bool IsShowing()
        {
            return App.UI.IsShowing(this);
        }
        // ui跳转
        public void ShowUI(string param)
        {
            // Format is "ui;hide;async;param". For "Shop;0;1;tab=2;x", the current window stays,
            // the new one loads async, and start = 5 + 2 + 2 = 9, so p = "tab=2;x", keeping later
            // semicolons. With three or fewer parts, p is empty.
            string[] args = param.Split(new char[]{ ';' });
            string ui = args[0];
            bool hideCurrent = true;
            if(args.Length > 1 && args[1] == "0")
            {
                hideCurrent = false;
            }
            if(hideCurrent)
            {
                // Goes through the overridable OnCancel, whose default is Hide, before the new
                // window is requested.
                OnCancel();
            }
            bool async = false;
            if(args.Length > 2 && args[2] == "1")
            {
                async = true;
            }
            string p = string.Empty;
            if(args.Length > 3)
            {
                int start = 0;
                for(int i = 0; i < 3; i++)
                {
                    start += args[i].Length + 1;
                }
                p = param.Substring(start);
            }

            if (async)
            {
                App.UI.ShowAsync(ui, p);
            }
            else
            {
                App.UI.Show(ui, p);
            }
        }
        public Canvas AddCanvas()
        {
            if (!canvas)
            {
				canvas = gameObject.GetAddComponent<Canvas>();
                // overrideSorting makes this canvas sort by its own sortingOrder instead of
                // inheriting from the parent canvas, and the GraphicRaycaster lets its graphics
                // keep receiving pointer events.
                canvas.overrideSorting = true;
                gameObject.GetAddComponent<GraphicRaycaster>();
            }
            return canvas;
        }
        public virtual void WindowEffect(bool open, VoidDelegate cb = null)
        {
            // If the effect name is empty or layer 0 has no such state, the callback runs
            // synchronously.
            string name = open ? openEffect : closeEffect;
            if (name.Length > 0)
            {
                int effect_hash = Animator.StringToHash(name);
                if (animator.HasState(0, effect_hash))
                {
                    animator.Play(effect_hash, 0, 0);
                    StartCoroutine(CheckWindowEffect(name, cb));
                    return;
                }
            }
            if (cb != null)
            {
                cb();
            }
        }
        /// <summary>
        /// Polls until the effect ends. While Play has not yet switched to the state it waits a
        /// frame, while normalizedTime is within 0..1 it waits for end of frame, and once time
        /// passes 1 it invokes the callback. A looping state also ends after its first pass.
        /// </summary>
        private IEnumerator CheckWindowEffect(string name, VoidDelegate cb)
        {
            while (true)
            {
                var state = animator.GetCurrentAnimatorStateInfo(0);
                if (!state.IsName(name))
                {
                    yield return null;
                }
                else if (state.normalizedTime <= 1 && state.normalizedTime >= 0)
                {
                    yield return new WaitForEndOfFrame();
                }
                else
                {
                    break;
                }
            }
            if (cb != null)
            {
                cb();
            }
        }

        public virtual void OnShow()
        {
        }
        public virtual void OnHide()
        {
        }
        public virtual void OnRemove()
        {
        }
        public virtual void OnOK()
        {
        }
        /// <summary>
        /// Default cancel just hides; subclasses replace it, and ShowUI relies on it to leave the
        /// current window.
        /// </summary>
        public virtual void OnCancel()
        {
            Hide();
        }

        protected override void Init()
        {
            base.Init();
            // Defaults Name to the GameObject name; CreateWindow and RegisterWindow assign the
            // registration name to it.
            Name = gameObject.name;
            if (App.UI.WindowWithCanvas)
            {
                AddCanvas();
            }
            animator = GetComponent<Animator>();
        }

        protected override void Remove()
        {
            base.Remove();
            // Unregistering is skipped when App.Instance is not available; OnRemove still runs.
            if (App.Instance)
            {
                App.UI.RemoveWindow(this);
            }
            OnRemove();
        }
    }
}
