/*
 * Turns the Toggle components below this object into a tab bar with one page GameObject per tab.
 * Init gathers the toggles, joins them to toggleGroup, renames each to its index and routes every
 * value change through EmitChange. EmitChange passes the index to onSelectChanged when it has
 * inspector-assigned listeners. Otherwise it calls OnSelectChangedDef, which hides the old page
 * and shows the new one. The static currentValue holds the toggle state only while that call runs,
 * and Init must have run before CurSel or the lookups are used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Framework;

namespace Framework
{
	/// <summary>
	/// 横向页签控制，是Toggle的另一次封装，继承自Toggle
	/// </summary>
	[ExecuteInEditMode]
	[AddComponentMenu("Framework/UI/TabCtrl", 100)]
	public class TabCtrl : BaseCtrl
	{
		public static bool currentValue = false; //在onSelectChanged回调中用于表示当前点击的状态
		/// <summary>
		/// Scratch list shared by every instance: Init clears it, then collects the indices to emit
		/// once setup is done.
		/// </summary>
		private static System.Collections.Generic.List<int> tempIndex = null;
		private static System.Collections.Generic.List<int> TempIndex { //储存选中的序号的中间数组
			get {
				if (tempIndex == null) {
					tempIndex = new System.Collections.Generic.List<int>();
				}
				return tempIndex;
			}
		}
		public Toggle[] toggles; //持有的Toggle数组
		public ToggleGroup toggleGroup; //ToggleGoup组件，必须赋值
		public bool isMultiCheck; //页签可以多选，
		public int initSel = -1; //初始选择，如果isMultiCheck为false且initSel为-1，则取0
		public GameObject[] pages; //对应页面，如果为空，则从ctrl的所在游戏对象中的子游戏对象找名为page的对象，程序启动时会自动获取

		protected int curSel = -1;

		/// <summary>
		/// 获取/设置当前页签的序号
		/// </summary>
		public int CurSel {
			get {
				return curSel;
			}
			set {
				SetCurSel(value);
			}
		}

		/// <summary>
		/// 获取激活的Toggle，多选时可能有多个，可以在Toggle的isOn属性判断
		/// </summary>
		public System.Collections.Generic.List<Toggle> ActiveToggles {
			get {
				System.Collections.Generic.List<Toggle> l = new System.Collections.Generic.List<Toggle>();
				for (int i = 0; i < toggles.Length; i++) {
					if (toggles[i].isOn) {
						l.Add(toggles[i]);
					}
				}
				return l;
			}
		}
		/// <summary>
		/// 获取激活的Toggle的序号，多选时可能有多个
		/// </summary>
		public System.Collections.Generic.List<int> ActiveIndex {
			get {
				System.Collections.Generic.List<int> indexes = new System.Collections.Generic.List<int>();
				foreach (Toggle t in ActiveToggles) {
					// Reports each toggle's position among its transform siblings, not its place
					// in the toggles array.
					indexes.Add(t.transform.GetSiblingIndex());
				}
				return indexes;
			}
		}
		/// <summary>
		/// 按名称获取Toggle
		/// </summary>
		/// <returns>The toggle.</returns>
		/// <param name="name">Name.</param>
		public Toggle GetToggle(string name) {
			for (int i = 0; i < toggles.Length; i++) {
				if (toggles[i].name == name) {
					return toggles[i];
				}
			}
			return null;
		}
		/// <summary>
		/// 按序号获取Toggle
		/// </summary>
		/// <returns>The toggle.</returns>
		/// <param name="i">The index.</param>
		public Toggle GetToggle(int i) {
			if (i >= 0 && i < toggles.Length) {
				return toggles[i];
			} else {
				return null;
			}
		}
		public bool IsOn(string name) {
			Toggle t = GetToggle(name);
			// The Unity object test is false for a missing toggle, so unknown names read as off.
			return t && t.isOn;
		}
		public bool IsOn(int i) {
			Toggle t = GetToggle(i);
			return t && t.isOn;
		}
		//大部分情况可以使用自带的onValueChanged回调，但是由于toggle状态值改变的回调是在点击时立刻调用，处理页面显隐的顺序就会有问题，所以使用自己实现的回调
		public void OnSelectChangedDef(int i, bool b) {
			// Only a toggle turning on that differs from the current one counts. For example, with
			// curSel 0 and tab 2 turned on, page 0 is hidden and then page 2 is shown; a curSel of
			// -1 hides nothing.
			if (b && curSel != i) {
				ShowPage(curSel, false);
				curSel = i;
				ShowPage(curSel, true);
			}
		}
		//如果不想用ctrl管理页面，在onSelectChanged中实现自己的显隐逻辑
		public void ShowPage(int i, bool b = true) {
			if (i >= 0 && i < pages.Length) {
				GameObject page = pages[i];
				if (page) {
					page.SetActive(b);
				}
			}
		}

		protected override void Init() {
			base.Init();
			// Overwrites any inspector array with the child toggles found at Init, in hierarchy
			// order.
			toggles = GetComponentsInChildren<Toggle>();
			System.Collections.Generic.List<int> li = TempIndex;
			li.Clear();
			for (int j = 0, n = toggles.Length; j < n; j++) {
				Toggle t = toggles[j];
				//动态添加toggle试用于ToggleGroup的样式
				t.group = toggleGroup;
				//使页签名与序号相同
				t.name = j.ToString();
				//如果没设置ini，默认从inspector上的toggle找，此项可以不必理会
				if (t.isOn && initSel == -1) {
					// This runs before the listener is attached below, so switching it off raises
					// no callback; CurSel later turns it back on through the listener.
					t.isOn = false;
					initSel = j;
					li.Add(j);
				}
				//闭包
				int i = j;
				//如果使用自带回调，会添加多个listener
				t.onValueChanged.AddListener((b) => EmitChange(i, b));
			}
			//如果pages数量为0，自动关联
			if (pages.Length == 0) {
				// Pages are the children of a direct child named page, in order, so page i must
				// line up with toggle i.
				Transform page = transform.FindChild("page");
				if (page) {
					pages = ClassExtention.GetChildrenObject(page);
				}
			}
			// Single-select falls back to the first tab; multi-select with nothing on starts
			// empty.
			if (!isMultiCheck && initSel == -1) {
				initSel = 0;
			}
			//设置选中状态，如果是多选，则这个状态作为第一个按，否则选择不受响应
			if (initSel != -1) {
				if (!li.Contains(initSel)) {
					li.Add(initSel);
				}
				// Sets isOn, which raises the listener and EmitChange; the emit loop below then
				// leaves the initial index out, unless its toggle was on already.
				bool on = IsOn(initSel);
				CurSel = initSel;
				if (!on && IsOn(initSel)) {
					li.Remove(initSel);
				}
			}
			//发出回调
			for (int j = 0; j < li.Count; j++) {
				EmitChange(li[j]);
			}
		}
		protected override void Remove() {
			base.Remove();
			for (int j = 0, n = toggles.Length; j < n; j++) {
				Toggle t = toggles[j];
				// Removes every runtime listener on these toggles, not only the ones Init added.
				t.onValueChanged.RemoveAllListeners();
			}
		}
		//回调通知
		private void EmitChange(int i, bool b = true) {
			currentValue = b;
			// GetPersistentEventCount counts only inspector-assigned listeners, so listeners added
			// from code alone still lead to the default page handling. On this path curSel takes i
			// even when b is false.
			if (onSelectChanged != null && onSelectChanged.GetPersistentEventCount()>0) {
				onSelectChanged.Invoke(i);
				curSel = i;
			} else {
				OnSelectChangedDef(i, b);
			}
			currentValue = false;
		}
		private void SetCurSel(int i) {
			if (i >= 0 && i < toggles.Length) {
				Toggle t = toggles[i];
				// Toggle raises onValueChanged only when isOn actually changes, so reselecting the
				// current tab does nothing; indices out of range are ignored.
				t.isOn = true;
			}
		}

		/// <summary>
		/// 当前页签改变时会调用，如果想自己管理页面的显隐的话添加回调，否则不需要赋值
		/// </summary>
		[System.Serializable]
		public class SelectChangeEvent : UnityEvent<int>{}
		public SelectChangeEvent onSelectChanged;
	}
}
