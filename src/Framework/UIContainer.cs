/*
 * Sets up a Canvas as a UI root and registers it and its windows with App.UI. Init fetches the
 * Canvas, gives camera and world modes the main camera, and fits the CanvasScaler to the design
 * size. It then sorts the canvas by the static currentContainerLevel and registers every child
 * UIWindow, inactive ones included. Active shows the active child windows that are not yet
 * showing, and Remove unregisters the container once App has started.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Framework
{
	public class UIContainer : BaseScript
	{
		/// <summary>
		/// 用于提供给manager计算的层级差距，无特殊需求设为1000即可
		/// </summary>
		public const int levelSpan = 1000; //Z轴层级差距，这个数越大同层级中的机会越大，100的层级差调不出deepth差

		/// <summary>
		/// 当前加入的container的层级，方便在inspector赋值时使用
		/// </summary>
		public static int currentContainerLevel;

		protected Canvas canvas;
		/// <summary>
		/// 是否一直存在，与Application内部作用一样
		/// </summary>
		[SerializeField]
		protected bool dontDestroy = false;
		private bool initResolution;
		/// <summary>
		/// 渲染模式，与Canvas内部作用一样，请在inspector赋值
		/// </summary>
		[SerializeField]
		protected RenderMode renderMode= RenderMode.ScreenSpaceCamera;

		/// <summary>
		/// Canvas的组件
		/// </summary>
		public Canvas Canvas {
			get {
				return canvas;
			}
		}
		/// <summary>
		/// 渲染模式
		/// </summary>
		public RenderMode RenderMode {
			get {
				return renderMode;
			}
			set { //可以修改，请注意修改的时机
				canvas.renderMode = renderMode = value;
			}
		}

		/// <summary>
		/// canvas.sortingLayerName
		/// </summary>
		public string Layer {
			get {
				return canvas.sortingLayerName;
			}
			set { //请注意修改时机，必须在此脚本Init之前
				canvas.sortingLayerName = value;
			}
		}

		/// <summary>
		/// canvas.sortingOrder的简单直接方式
		/// </summary>
		public int Level {
			get {
				// Level 3 sets sortingOrder 3000; an order of 3500 reads back as 3 because the
				// division truncates.
				return canvas.sortingOrder / levelSpan;
			}
			set {//水平应该<=constLevelSpan，会产生层级重复
				canvas.sortingOrder = value * levelSpan;
			}
		}
		
		protected override void Init() {
			base.Init();
			canvas = GetComponent<Canvas>();
			if (RenderMode == RenderMode.ScreenSpaceCamera || RenderMode == RenderMode.WorldSpace) {
				canvas.worldCamera = Camera.main;
			}
			InitResolution ();
			if (dontDestroy) {
				DontDestroyOnLoad (gameObject);
			}
	        // The static level is read at Init, so it has to be set before this container
	        // initialises.
	        Level = currentContainerLevel;
	        App.UI.AddContainer (this, currentContainerLevel);
			UIWindow[] ws = GetComponentsInChildren<UIWindow>(true);
			foreach (UIWindow w in ws) {
				if (w) {
                    App.UI.AddPrefab(w.name, w.gameObject);
                    App.UI.RegisterWindow(w, string.Empty);
                }
			}
		}

		protected override void Active() {
			base.Active();
			UIWindow[] ws = transform.GetComponentsInChildren<UIWindow>();
			foreach (UIWindow w in ws) {
				if (w.gameObject.activeInHierarchy && !w.IsShowing()) {
                    App.UI.Show(w, w.Param);
                }
			}
		}

		protected override void Remove() {
			base.Remove();
			//当前Started为false时，UI可能还在进行Awake和Start操作
			if (App.Started) {
				App.UI.RemoveContainer(this);
			}
		}


		public  void InitResolution() {
			// The flag limits the scaler setup to one run per container.
			if (!initResolution) {
				initResolution = true;
				CanvasScaler cs = GetComponent<CanvasScaler>();
				Vector2 size = App.Instance.designSize;
				if (cs) {
					if (!cs.referenceResolution.Equals(size)) {
						cs.referenceResolution = size;
						// Width is matched for landscape or square design sizes and height for
						// portrait: 1280x720 gives 0, 720x1280 gives 1.
						cs.matchWidthOrHeight = size.x >= size.y ? 0 : 1;
					}
				}
				if (cs && Utility2d.IsScreenSmallerThanDesign(CameraResolutionPolicy.CurrentResolutionPolicy)) {
					cs.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
				}
			}
		}
		/// <summary>
		/// 清除所有UI
		/// </summary>
		public void Clear() {
            transform.RemoveChildren();
		}
		/// <summary>
		/// 隐藏所有UI
		/// </summary>
		public void HideAll() {
            // Goes from last child to first, so indices still to be visited stay valid if hiding a
            // window detaches its object; only direct children are checked.
            for (int i = transform.childCount - 1; i >= 0; i--) {
                Transform t = transform.GetChild(i);
                UIWindow w = t.GetComponent<UIWindow>();
                if (w) {
					w.Hide();
                }
            }
		}
	}
}
