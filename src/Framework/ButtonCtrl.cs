/*
 * Turns pointer input into button presses and activations. Init adds a PointerEvent component and
 * routes its callbacks into OnBtnDown, OnBtnUp and OnBtnCancel, which share the down flag and
 * named Invoke timers. A press starts at once or after checkClickTime. Activation then happens
 * either on the press, optionally repeating every activateInterval, or on the click that follows
 * the release. Activate plays a sound, calls the window's OK and Cancel handlers, and then runs
 * onClick or a reflected window member named after this object. Press and release can also be
 * mirrored to a CrossPlatformInput virtual button and reported to the window.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace Framework
{
    /**
     * a button fires as userdown, and runs multiple activeInterval after mouse button is down.
     */
    
	public class ButtonCtrl : BaseCtrl {
        /// <summary>
        /// Seconds between repeated Activate calls while held. Repeats only happen when
        /// activateWhenUp is false, and any value above 0 turns them on.
        /// </summary>
        [Tooltip("activate multiple times")]
        public float activateInterval;
        /// <summary>
        /// Delay in seconds before a press counts. If the pointer is released earlier, OnPointerUp
        /// cancels the pending OnBtnDown, down stays false and the click does nothing.
        /// </summary>
        [Tooltip("check for long touch")]
        public float checkClickTime;

        /// <summary>
        /// When true, Activate runs from OnBtnUp after the click. When false, it runs from
        /// OnBtnDown on the press.
        /// </summary>
        public bool activateWhenUp = true;
        /// <summary>
        /// Name of a CrossPlatformInput button set down and up along with this one. When it is
        /// empty, no virtual button is driven.
        /// </summary>
        public string virtualButton = string.Empty;

        /// <summary>
        /// isOK and isCancel make Activate call the window's OnOK and OnCancel, and both run if
        /// both are set. notifyUpDown makes press and release pass window members named "On" + name
        /// + "Down" or "Up" to ReflectionUtility.
        /// </summary>
        public bool isOK, isCancel, notifyUpDown;
        [Tooltip("sound id: default use sound.click, 0 means no sound")]
        public string soundId = string.Empty;

		/// <summary>
		/// Used only when it has listeners set in the inspector. GetPersistentEventCount ignores
		/// listeners added at runtime, so with only those, the reflected window member is used
		/// instead.
		/// </summary>
		public UnityEngine.Events.UnityEvent onClick;

		//------------------------------------------------
        public bool Down {
            // True from OnBtnDown until OnBtnUp or a drag off the button.
            get { return down; }
		}

		public bool Multiple {
			// Reports whether held repeats are configured; activateWhenUp is not considered.
			get { return activateInterval > 0f; }
		}

		//------------------------------------------------
		protected override void Init() {
			base.Init();

			// Init adds a new PointerEvent component and points its delegates here, so pointer
			// input reaches this control through that component.
			PointerEvent evt = gameObject.AddComponent<PointerEvent>();

			evt.onPointerDown = OnPointerDown;
			evt.onPointerUp = OnPointerUp;
			evt.onPointerEnter = OnPointerEnter;
			evt.onPointerExit = OnPointerExit;
			evt.onPointerClick = OnPointerClick;
		}

        /// <summary>
        /// Set only by OnBtnDown. Cleared by OnBtnUp and OnPointerExit. OnBtnCancel leaves it
        /// unchanged.
        /// </summary>
        protected bool down;

        /// <summary>
        /// With checkClickTime 0.5, the press is deferred by Invoke, so the button has to be held
        /// 0.5 s before down becomes true. The string must match the OnBtnDown method name.
        /// </summary>
        public virtual void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData) {
            if (checkClickTime > 0f) {
                Invoke("OnBtnDown", checkClickTime);
            } else {
                OnBtnDown();
            }
        }
     
        /// <summary>
        /// The release itself is completed here rather than in OnPointerUp. A press that never
        /// reached OnBtnDown leaves down false, so no activation happens.
        /// </summary>
        public virtual void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData) {
            UnityEngine.Debug.Log("===onclick1111111==");
            // A click on the object at this exact hierarchy path returns before anything else
            // runs.
            if ("UIContainer0/UIGame/bg/pages/system/ListScroll/Viewport/Content/rank/bg/use" == FindchildWithCondition.Instance.GetPath(transform))
            {
                return;
            }

            if (checkClickTime > 0f) {
                // Cancels a delayed press that is still pending, so it cannot fire after the
                // click.
                CancelInvoke("OnBtnDown");
            }

            if (down) {
                OnBtnUp();
            }
        }

        /// <summary>
        /// Only stops repeats and any pending delayed press. The release is finished by
        /// OnPointerClick or OnPointerExit.
        /// </summary>
        public virtual void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData) {
            OnBtnCancel();
        }

        public virtual void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData) {
        }

        public virtual void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData) {
            // Dragging off the button stops repeats and any pending delayed press. No click
            // follows a release outside, so a held press is let go here, without activating.
            OnBtnCancel();
            if (down) {
                down = false;
                if (virtualButton.Length > 0) {
                    CrossPlatformInputManager.SetButtonUp(virtualButton);
                }
                if (notifyUpDown) {
                    ReflectionUtility.GetMemberValue(Window, "On" + name + "Up");
                }
            }
        }

        /// <summary>
        /// Disabling cancels pending and repeating invokes. The down flag and the virtual button
        /// keep their state.
        /// </summary>
        protected override void Enable(bool en) {
            if (! en)
			{
                OnBtnCancel();
            }
        }

        /// <summary>
        /// With activateWhenUp false and activateInterval 0.25, holding for 1 s gives one
        /// activation at once and then more at 0.25, 0.5, 0.75 and 1.0 s. These continue until
        /// OnBtnUp or OnBtnCancel cancels "Activate".
        /// </summary>
        public virtual void OnBtnDown() {
            down = true;
            if (! activateWhenUp)
			{
                if (activateInterval > 0f)
				{
                    InvokeRepeating("Activate", activateInterval, activateInterval);
                }
                Activate();
            }

            if (virtualButton.Length > 0) {
			    CrossPlatformInputManager.SetButtonDown(virtualButton);
            }

            if (notifyUpDown) {
                // For an object named "Jump", this passes the window and "OnJumpDown" to
                // ReflectionUtility.GetMemberValue.
                ReflectionUtility.GetMemberValue(Window, "On" + name + "Down");
            }
        }

        /// <summary>
        /// Stops repeats first, so a held repeat cannot follow the final activation.
        /// </summary>
        public virtual void OnBtnUp() {
            down = false;
            if (activateInterval > 0f) {
                CancelInvoke("Activate");
            }
            if (activateWhenUp) {
                Activate();
            }
            if (virtualButton.Length > 0) {
                CrossPlatformInputManager.SetButtonUp(virtualButton);
            }
            
            if (notifyUpDown) {
                ReflectionUtility.GetMemberValue(Window, "On" + name + "Up");
            }
        }
        
        /// <summary>
        /// Stops timers only. It does not clear down, release the virtual button or notify the
        /// window.
        /// </summary>
        public virtual void OnBtnCancel() {
            if (checkClickTime > 0f) {
                CancelInvoke("OnBtnDown");
            }
            if (activateInterval > 0f) {
                CancelInvoke("Activate");
            }
        }

        /// <summary>
        /// Order matters to handlers: the sound plays first, then OnOK, then OnCancel, then the
        /// click handler. For a button named "Start" with no inspector listeners, the fallback
        /// passes "OnStart" to ReflectionUtility.
        /// </summary>
        public void Activate() {
            PlayEffect();
            UIWindow wnd = Window;
            if (isOK) {
                wnd.OnOK();
            }
            if (isCancel) {
                wnd.OnCancel();
            }

            if (onClick != null && onClick.GetPersistentEventCount() > 0) {
                onClick.Invoke();
            } else {
                ReflectionUtility.GetMemberValue(wnd, "On" + name);
            }
        }
        //------------------------------------------------

        void PlayEffect() {
            // An empty soundId plays the default click, "0" plays nothing, and any other value is
            // passed to App.Sound.PlayEffect.
            if (soundId.Length == 0) {
               App.Sound.Click();
            } else if (soundId!="0") {
               App.Sound.PlayEffect(soundId, null);
            }
        }
    }
}
