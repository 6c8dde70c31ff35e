/*
 * Drives CrossPlatformInput virtual axes from touch on a UI element, either as a continuous stick
 * or as a four-way button pad. OnEnable registers the configured axes and OnDisable removes them.
 * Start wires pointer events to this object and derives the radius and button zones from imgBg and
 * buttonParam. Each touch is converted to local space and offset from originPosition. It is then
 * clamped to the radius or snapped to one of four directions before the thumb and axes are
 * updated, and release recentres both.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Utility;

namespace Framework
{
	/// <summary>
	/// 虚拟摇杆
	/// </summary>
	public class VirtualJoystick : MonoBehaviour
	{
		/// <summary>
		/// 根据移动方向返回方向枚举
		/// value=Axis
		/// </summary>
		public static Utility2d.Direction4 Direction {
			get {
				// Reads the shared Common axes rather than this instance and casts the
				// AxisToRegion result, which is -1 when both axes are zero.
				return (Utility2d.Direction4)AxisToRegion(Common.AxisX, Common.AxisY);
			}
		}

		/// <summary>
		/// 获取主轴方向
		/// </summary>
		public static Vector2 Axis {
			get {
				return new Vector2(Common.AxisX, Common.AxisY);
			}
		}

		//虚拟摇杆类型，摇杆会设置轴的值，按钮会按键
		public enum JoystickTouchType
		{
			Axis,	//轴
			Button, //按钮

		};
		//虚拟摇杆的轴使用方式
		public enum JoystickTouchAxisOption
		{
			Both, //使用两个外置轴
			Horizontal,	//只使用水平方向外置轴
			Vertical,	 //只使用垂直方向外置轴
		};
		//虚拟操作轮盘按钮的生效区域范围判断方式
		public enum JoystickTouchButtonMethod {
			Rectangle,		//矩形
			Fan,		//扇形
		};


		[SerializeField]
		public Image imgBg; //摇杆背景
		[SerializeField]
		public Image imgThumb; //摇杆
		[SerializeField]
		public JoystickTouchType joystickType; //摇杆类型
		[SerializeField]
		public JoystickTouchButtonMethod buttonMethod; //按钮判断方式
		[SerializeField]
		public JoystickTouchAxisOption axisOption; //摇杆轴使用方式
		[SerializeField]
		public bool dynamicPosition; //动态位置，以手指第一次接触的屏幕位置为原点

		protected CrossPlatformInputManager.VirtualAxis horizontalVirtualAxis; //水平外置轴
		protected CrossPlatformInputManager.VirtualAxis verticalVirtualAxis; //垂直外置轴
		[SerializeField]
		public int joystickRadius = -1; //摇杆半径（为-1时取背景宽度的一半）
		[SerializeField]
		public string buttonParam = "0";//矩形判断：参数1为水平或垂直高度（半径=1）、参数2为1字中心非响应区域边长（半径=1）；扇形判断：参数1为非响应区域半径（半径=1），方向为米字划分
		[SerializeField]
		public string horizontalAxisName = "Horizontal";//水平外置轴名称
		[SerializeField]
		public string verticalAxisName = "Vertical";//垂直外置轴名称

		protected Vector3 originPosition; //摇杆原点（动态位置时为第一次点击位置，否则为物体位置）
		protected Vector2 touchStartPosition; //按下时位置
		protected bool useX = true; //使用水平方向轴
		protected bool useY = true; //使用垂直轴
		private float minRadius2; //按钮判断最小半径平方
		private float rectHalfSize; //矩形判断高度，半径为1时为 0.5
		private float rectHalfInnerSize2; //矩形中心非响应区域判断长度平方，半径为1时为01/3的平方
		/// <summary>
		/// Scratch vector: ConvertTouchPos leaves the converted touch here and CheckUpdateAxis
		/// reuses it, so callers copy its components into arguments first.
		/// </summary>
		private Vector2 tempVec2 = Vector2.zero;

		//按钮扇形划分方格:有：下、右、上、左
		private static Vector2[] buttonAxes = { new Vector2(0, -1), new Vector2(1, 0), new Vector2(0, 1), new Vector2(-1, 0) };
		//根据方向获取分类下标
		public static int AxisToRegion(float x, float y) {
			if (x == 0 && y == 0) {
				return -1;
			}
			float angle = Mathf.Atan2(y, x);
			// Wraps the lower-left quarter so that after the eighth-turn shift the angle lies in
			// [-π/2, 3π/2), giving regions 0..3 as in buttonAxes; e.g. (0,-1) gives -π/2 + π/4 →
			// 0.5 → region 0.
			if (angle < -0.75f * Mathf.PI) {
				angle += 2 * Mathf.PI;
			}
			angle += 0.25f * Mathf.PI;
			// For (1,1), π/4 shifts to π/2 and times 2/π gives 1, so plus 1 gives region 2 (up).
			// An exact diagonal falls into the counter-clockwise neighbour.
			return (int)(angle / Mathf.PI * 2 + 1);
		}
		//设置外置轴和按钮
		private void Setup() {
			// Unused axes are neither registered nor updated, and CheckPosition zeroes their
			// offset, so the thumb stays on the one used line.
			useX = axisOption == JoystickTouchAxisOption.Both || axisOption == JoystickTouchAxisOption.Horizontal;
			useY = axisOption == JoystickTouchAxisOption.Both || axisOption == JoystickTouchAxisOption.Vertical;
			if (useX) {
				horizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
				CrossPlatformInputManager.RegisterVirtualAxis(horizontalVirtualAxis);
			}
			if (useY) {
				verticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
				CrossPlatformInputManager.RegisterVirtualAxis(verticalVirtualAxis);
			}
		}
		//取消设置
		private void UnSetup() {
			if (horizontalVirtualAxis != null) {
				horizontalVirtualAxis.Remove();
				horizontalVirtualAxis = null;
			}
			if (verticalVirtualAxis != null) {
				verticalVirtualAxis.Remove();
				verticalVirtualAxis = null;
			}
		}

		private void ConvertTouchPos(PointerEventData eventData, Vector2? pos = null, Transform t = null) {
			if (pos == null) {
				pos = eventData.position;
			}
			if (t == null) {
				t = transform;
			}

			RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)t
				, pos.Value, eventData.pressEventCamera, out tempVec2);
		}
		//直接覆盖轴的值
		private void UpdateVirtualAxes(float x, float y)
		{
			if (useX) {
				horizontalVirtualAxis.Update(x);
			}
			if (useY) {
				verticalVirtualAxis.Update(y);
			}
		}

		//更新摇杆和轴的值
		private void UpdateAxis(float x=0, float y=0) {
			if (imgThumb) {
				Vector3 v = imgThumb.transform.localPosition;
				v.x = x;
				v.y = y;
				imgThumb.transform.localPosition = v;
			}
			// A thumb at full reach maps to ±1: with radius 50 and thumb (30,40), the axes become
			// 0.6 and 0.8.
			UpdateVirtualAxes(x / joystickRadius, y / joystickRadius);

		}

		//根据物体的位置计算应该设置的值
		private void CheckUpdateAxis(float x=0, float y=0) {
			tempVec2.x = x;
			tempVec2.y = y;
			// With radius 50 and offset (60,80), the magnitude 100 exceeds 50, so both values are
			// scaled by 0.5 to (30,40), keeping the direction on the rim. A non-positive radius
			// skips clamping.
			if (joystickRadius > 0 
				&& tempVec2.sqrMagnitude > joystickRadius * joystickRadius) {
				//超出半径时规范化坐标
				float m = tempVec2.magnitude;
				tempVec2.x *= joystickRadius / m;
				tempVec2.y *= joystickRadius / m;
			}
			UpdateAxis(tempVec2.x, tempVec2.y);
		}
		private void CheckButton(float x, float y) {
			if (buttonMethod == JoystickTouchButtonMethod.Fan) {
				//扇形判断方式
				// A touch at the origin has no region (-1), which a zero dead zone lets through.
				if (x * x + y * y >= minRadius2 && (x != 0 || y != 0)) {
					//有效的点击区域分类的进行判断
					int r = AxisToRegion(x, y);
					Vector2 v = buttonAxes[r];
					// Snapping the thumb to full radius sets exactly one used axis to ±1.
					float n = joystickRadius > 0 ? joystickRadius : 1;
					//直接调整轮盘的值
					UpdateAxis(v.x*n, v.y*n);
				}
			} else if (buttonMethod == JoystickTouchButtonMethod.Rectangle) {
				//矩形判断方式，参照虚拟键盘键位判断方式
				float absX = Mathf.Abs(x);
				float absY = Mathf.Abs(y);
				// Accepts only a plus-shaped zone: a bar of half-width rectHalfSize along either
				// axis, reaching out to the radius. Touches outside it or inside the inner dead
				// zone leave the thumb and axes at their last value until release.
				if ((absX <= rectHalfSize && absY <= joystickRadius)
					|| (absY <= rectHalfSize && absX <= joystickRadius)) {
					int r = -1;
					if (absX * absX + absY * absY >= rectHalfInnerSize2) {
						r = AxisToRegion(x, y);
					}
					if (r > -1) {
						Vector2 v = buttonAxes[r];
						float n = joystickRadius > 0 ? joystickRadius : 1;
						//直接调整轮盘的值
						UpdateAxis(v.x * n, v.y * n);
					}
				}
			}
		}
		//检查并设置轴或按钮
		private void CheckPosition(float x, float y) {
			float dx = useX ? x-originPosition.x : 0;
			float dy = useY ? y-originPosition.y : 0;
			if (joystickType == JoystickTouchType.Axis) {
				//设置
				CheckUpdateAxis(dx, dy);
			} else if (joystickType == JoystickTouchType.Button) {
				//按钮
				CheckButton(dx, dy);
			}
		}

		private void OnPointerDown(PointerEventData eventData) {
			touchStartPosition = eventData.position;
			ConvertTouchPos(eventData);
			// With dynamicPosition the first touch only places the origin and background, and the
			// axes move from the first drag on. Otherwise the touch counts at once.
			if (dynamicPosition) {
				//设置原点
				originPosition.x = tempVec2.x;
				originPosition.y = tempVec2.y;
				//使底部图片对齐原点
				imgBg.gameObject.SetActive(true);
				imgBg.transform.localPosition = originPosition;
			}
			else {
				CheckPosition(tempVec2.x, tempVec2.y);
			}
		}
		private void OnDrag(PointerEventData eventData) {
			ConvertTouchPos(eventData);
			CheckPosition(tempVec2.x, tempVec2.y);
		}
		private void OnPointerUp(PointerEventData eventData) {

			if (dynamicPosition) {
				imgBg.gameObject.SetActive(false);
			}
			UpdateAxis(0f, 0f);
		}


		void Start() {
			//添加点击事件
			EventTriggerListener listener = EventTriggerListener.Get(this.gameObject, false);
			listener.onPointerDown = OnPointerDown;
			listener.onDrag = OnDrag;
			listener.onPointerUp = OnPointerUp;
			// The fixed origin is the background's local position; dynamic mode replaces it on
			// each press.
			originPosition = imgBg.transform.localPosition;
			if (joystickRadius == -1) {
				RectTransform rt = (RectTransform)imgBg.transform;
				// A background 101 wide gives a radius of 50, since the cast truncates.
				joystickRadius = (int)(rt.sizeDelta.x/2);
			}
			//计算按钮方式需要的数据
			if (buttonMethod == JoystickTouchButtonMethod.Fan) {
				//根据参数设置半径
				float n = float.Parse(buttonParam);
				// The parameter is the dead-zone radius as a fraction of the stick radius: 0.3
				// with radius 50 gives 15, stored squared as 225. float.Parse throws on text that
				// is not a number.
				minRadius2 = n * n * joystickRadius * joystickRadius;
			} else if (buttonMethod == JoystickTouchButtonMethod.Rectangle) {
				//根据参数设置宽高
				string[] sa = buttonParam.Split(';');
				if (sa.Length > 0) {
					// Parts are separated by ';': 0.5 with radius 50 gives a bar half-width of 25.
					// Without a second part the dead zone stays 0.
					rectHalfSize = float.Parse(sa[0]) * joystickRadius;
				}
				if (sa.Length > 1) {
					float n = float.Parse(sa[1]);
					// Like rectHalfSize, a fraction of the radius: 0.2 with radius 50 gives a dead
					// zone of 10, stored squared as 100.
					rectHalfInnerSize2 = n * n * joystickRadius * joystickRadius;
				}
			}
		}
		void OnEnable() {
			// Axes exist only while the component is enabled and are registered again on each
			// enable.
			Setup();
		}
		void OnDisable() {
			UnSetup();
		}
	}
}
