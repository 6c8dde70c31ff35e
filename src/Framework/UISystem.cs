/*
 * Manages UI windows built from prefabs: containers keyed by integer level, windows registered by
 * name, and an ordered list of showing windows whose last entry counts as the top. A show request
 * goes through CreateWindow, which reuses a registered window or instantiates the prefab under a
 * parent (by default the level 0 container). Show(UIWindow) then appends the window, activates it
 * and calls MoveToFront, which triggers UpdateOrder to recompute canvas sorting orders. Hiding
 * removes the window from the list at once, but deactivation waits for its close effect. The async
 * paths pass their result through the inherited asyncObject field, which the caller reads after
 * the coroutine finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using GeneralTypes;
using GameDefine;

namespace Framework
{
    public class UISystem : AssetBasedSystem<GameObject>
    {
        public const string ITEM_TAG = "UIItem";
        public GameObject containerPrefab;
        public GameObject eventSystemPrefab;
        public GameObject[] uiPrefabsArray;
        /// <summary>
        /// Sorting-order gap between sibling windows. Any value above zero also makes every
        /// UIWindow add its own Canvas (WindowWithCanvas), and UpdateOrder relies on that canvas.
        /// </summary>
        public int windowOrderSpan = 10;

        /// <summary>
        /// At most one container per level; ChangeContainerLevel refuses a level that is already
        /// taken.
        /// </summary>
        private Dictionary<int, UIContainer> uiContainers = new Dictionary<int, UIContainer>();
        /// <summary>
        /// Keyed by registration name, the newName or the prefab name, and not by GameObject name.
        /// </summary>
        private Dictionary<string, UIWindow> createdWindows = new Dictionary<string, UIWindow>();
        /// <summary>
        /// Order of first Show; a window that is shown again while already listed keeps its
        /// position.
        /// </summary>
        private List<UIWindow> showingWindows = new List<UIWindow>();

        public static GameObject CurrentSelectedGameObject
        {
            get
            {
                return EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            }
        }
        public List<UIWindow> ShowingWindows {get { return showingWindows; } }
        public bool WindowWithCanvas { get { return windowOrderSpan > 0; } }

        // 添加顶层canvas，用引擎自身的order控制显示层级。之前是作为窗口的子节点
        // 优点：代码简单，可操作性强。缺点，减少了窗口间的独立性。子节点的坐标需要做调整
        public UIContainer AddContainer(int level)
        {
            // The static level is set only for the duration of Instantiate, so container code that
            // runs during instantiation can read it; afterwards it is reset to 0.
            UIContainer.currentContainerLevel = level;
            GameObject container = Instantiate(containerPrefab);
            UIContainer.currentContainerLevel = 0;
            container.transform.SetAsLastSibling();
            return container.GetComponent<UIContainer>();
        }
        public UIContainer AddContainer(UIShowLevel level = UIShowLevel.Default)
        {
            return AddContainer((int)level);
        }
        /// <summary>
        /// Also renames the container to "UIContainer" + level, which is the name
        /// GetContainer(string) matches. If newLevel is already registered, including by c itself,
        /// it only logs a warning.
        /// </summary>
        public void ChangeContainerLevel(UIContainer c, int newLevel)
        {
            if (!uiContainers.ContainsKey(newLevel))
            {
                // The old level's entry is dropped only when it is this container's own.
                if (uiContainers.ContainsKey(c.Level) && uiContainers[c.Level] == c)
                    uiContainers.Remove(c.Level);
                c.Level = newLevel;
                c.name = "UIContainer" + newLevel.ToString();
                uiContainers[newLevel] = c;
            }
            else
            {
                Debug.LogWarning(string.Format("ChangeContainerLevel: Container[{0}] existed.", newLevel));
            }
        }
        public void AddContainer(UIContainer c, int level)
        {
            // The UnityEngine.Object bool check also rejects a destroyed container.
            if (c)
            {
                // A container whose level is not registered yet is registered under the new level
                // when that level is free; a taken level is left to ChangeContainerLevel, which
                // refuses it.
                if (!uiContainers.ContainsKey(c.Level) && !uiContainers.ContainsKey(level))
                {
                    c.Level = level;
                    c.name = "UIContainer" + level.ToString();
                    uiContainers[level] = c;
                }
                else if (c.Level != level)
                {
                    ChangeContainerLevel(c, level);
                }
                // Creates an EventSystem from eventSystemPrefab the first time any container is
                // added, if none exists, so UI input works without one placed in the scene.
                if (!EventSystem.current)
                {
                    GameObject.Instantiate(eventSystemPrefab);
                }
            }
        }
        public void AddContainer(UIContainer c, UIShowLevel level = UIShowLevel.Default)
        {
            AddContainer(c, (int)level);
        }

        public void RemoveContainer(UIContainer c)
        {
            // Only removes the entry when it is this container, so a stale container cannot
            // unregister the one that now owns its level.
            if (c && uiContainers.ContainsKey(c.Level) && uiContainers[c.Level] == c)
            {
                uiContainers.Remove(c.Level);
            }
        }

        public UIContainer GetContainer(int level)
        {
            if (uiContainers.ContainsKey(level))
            {
                return uiContainers[level];
            }
            else
            {
                // On a miss, this instantiates a new container through AddContainer(int) but does
                // not write it into uiContainers itself.
                return AddContainer(level);
            }
        }
        public UIContainer GetContainer(UIShowLevel level = UIShowLevel.Default)
        {
            return GetContainer((int)level);
        }
        public UIContainer GetContainer(string name)
        {
            // Linear scan of registered containers by GameObject name; returns null when none
            // matches, and never creates one.
            foreach (UIContainer c in uiContainers.Values)
            {
                if (c.name == name)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the last window added to showingWindows, or null when nothing is showing.
        /// </summary>
        public UIWindow GetTopWindow()
        {
            if (showingWindows.Count > 0)
            {
                return showingWindows[showingWindows.Count - 1];
            }
            else
            {
                return null;
            }
        }

        public UIWindow GetWindow(string name, bool onlyShowing = false)
        {
            // Registered lookup uses the dictionary key, while the showing scan compares
            // UIWindow.Name and returns the first match in show order.
            if (!onlyShowing)
            {
                if (createdWindows.ContainsKey(name))
                {
                    return createdWindows[name];
                }
            }
            else
            {
                for (int i = 0; i < showingWindows.Count; i++)
                {
                    if (showingWindows[i].Name == name)
                    {
                        return showingWindows[i];
                    }
                }
            }
            return null;
        }

        public T GetWindow<T>(bool onlyShowing = false) where T : UIWindow
        {
            if (!onlyShowing)
            {
                // Dictionary enumeration order is unspecified, so when several registered windows
                // are of type T, which one is returned is not defined.
                var e = createdWindows.GetEnumerator();
                while (e.MoveNext())
                {
                    UIWindow w = e.Current.Value;
                    if (w is T)
                    {
                        return (T)w;
                    }
                }
            }
            else
            {
                for (int i = 0; i < showingWindows.Count; i++)
                {
                    UIWindow w = showingWindows[i];
                    if (w is T)
                    {
                        return (T)w;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the registered window for that name without instantiating, and re-parents it if
        /// a different parent is given. Otherwise it instantiates the prefab and returns null if
        /// the prefab or its UIWindow is missing. For CreateWindow("Bag", null, "Bag2"), the window
        /// registers as "Bag2" and its GameObject is named "Bag_Bag2".
        /// </summary>
        public UIWindow CreateWindow(string prefabName, GameObject parent = null, string newName = "")
        {
            string reg_name = newName.Length > 0 ? newName : prefabName;
            UIWindow window = null;
            if (createdWindows.ContainsKey(reg_name))
            {
                window = createdWindows[reg_name];
                if (parent != null && window.transform.parent != parent.transform)
                {
                    window.transform.SetParent(parent.transform, false);
                }
                return window;
            }
            GameObject prefab = GetPrefab(prefabName);
            if (prefab)
            {
                // A prefab that carries its own Canvas is left at the scene root; any other is
                // placed under the level 0 container.
                if (parent == null && !prefab.GetComponent<Canvas>())
                {
                    parent = GetContainer(0).gameObject;
                }

                GameObject go = Instantiate(prefab);
                if (parent)
                {
                    // worldPositionStays false keeps the prefab's local layout under the new
                    // parent.
                    go.transform.SetParent(parent.transform, false);
                }
                window = go.GetComponent<UIWindow>();
                if (!window)
                {
                    // The UIWindow may sit on a child. In that case the child is renamed and
                    // registered, while the root instance is still the object placed under parent.
                    window = go.GetComponentInChildren<UIWindow>();
                }
                if (window)
                {
                    window.name = newName.Length > 0 ? prefabName + "_" + reg_name : reg_name;
                    window.Name = reg_name;
                    createdWindows[reg_name] = window;
                }
                else
                {
                    // The instantiated object stays in the scene but is neither registered nor
                    // returned.
                    Debug.LogError(string.Format("window object [ {0} ] need UIWindow component.", prefabName));
                }
            }
            else
            {
                Debug.LogError(string.Format("ui prefab of [ {0} ] not found.", prefabName));
            }
            return window;
        }

        // 从windows里获取window实例
        public IEnumerator CreateWindowAsync(string prefabName, GameObject parent = null, string newName = "")
        {
            string reg_name = newName.Length > 0 ? newName : prefabName;
            if (createdWindows.ContainsKey(reg_name))
            {
                UIWindow window = createdWindows[reg_name];
                asyncObject = window;
                if (parent != null && window.transform.parent != parent.transform)
                {
                    window.transform.SetParent(parent.transform, false);
                }
            }
            else
            {
                yield return GetPrefabAsync(prefabName);
                asyncObject = CreateWindow(prefabName, parent, newName);
            }
        }

        // 用名称注册
        public void RegisterWindow(UIWindow window, string newName = "")
        {
            if (window)
            {
                // Overwrites any window already registered under the same name and falls back to
                // the GameObject name when newName is empty.
                string reg_name = newName.Length > 0 ? newName : window.name;
                window.Name = reg_name;
                createdWindows[reg_name] = window;
            }
        }

        /// <summary>
        /// Called from UIWindow.Remove; removes the entry stored under window.Name and drops the
        /// window from the showing list.
        /// </summary>
        public void RemoveWindow(UIWindow window)
        {
            if (window)
            {
                string name = window.Name;
                if (createdWindows.ContainsKey(name))
                {
                    createdWindows.Remove(name);
                }
                showingWindows.Remove(window);
            }
        }

        // 显示窗口
        public UIWindow Show(string name, GameObject parent = null, string newName = "", string param = "")
        {
            UIWindow window = CreateWindow(name, parent, newName);
            if (window)
            {
                Show(window, param);
            }
            return window;
        }
        public UIWindow Show(string name, string param)
        {
            return Show(name, null, string.Empty, param);
        }
        public void ShowAsync(string name, GameObject parent = null, string newName = "", string param = "")
        {
            // Runs on this component, so the show is lost if this GameObject is disabled or
            // destroyed before the coroutine completes.
            StartCoroutine(ShowAsyncCo(name, parent, newName, param));
        }
        public void ShowAsync(string name, string param)
        {
            ShowAsync(name, null, string.Empty, param);
        }
        public IEnumerator ShowAsyncCo(string name, GameObject parent = null, string newName = "", string param = "")
        {
            yield return CreateWindowAsync(name, parent, newName);
            UIWindow window = (UIWindow)asyncObject;
            if (window)
            {
                Show(window, param);
            }
        }
        public void Show(UIWindow window, string param = "")
        {
            if ("UIContainer0/UIGame/bg/pages/system/ListScroll/Viewport/Content/rank/bg/use" == FindchildWithCondition.Instance.GetPath(transform))
            {
                return;
            }

            // The window must be in showingWindows before MoveToFront, because UpdateOrder only
            // assigns sorting orders to listed windows.
            if (!showingWindows.Contains(window))
            {
                showingWindows.Add(window);
            }
            window.Param = param;
            window.gameObject.SetActive(true);
            window.MoveToFront();
            // The open effect is started and OnShow runs right away, without waiting for the
            // effect to finish.
            window.WindowEffect(true);
            window.OnShow();
        }

        public bool IsShowing(UIWindow window)
        {
            return showingWindows.Contains(window);
        }
        public bool IsShowing(string name)
        {
            for (int i = 0; i < showingWindows.Count; i++)
            {
                if (showingWindows[i].Name == name)
                {
                    return true;
                }
            }
            return false;
        }
        public void Hide(UIWindow window)
        {
            if (showingWindows.Contains(window))
            {
                _Hide(window);
            }
        }
        /// <summary>
        /// Hides only the first showing window with that name.
        /// </summary>
        public void Hide(string name)
        {
            for (int i = 0; i < showingWindows.Count; i++)
            {
                UIWindow w = showingWindows[i];
                if (w.Name == name)
                {
                    _Hide(w);
                    break;
                }
            }
        }
        public void HideAll(string except = "")
        {
            // Iterates backwards because _Hide removes entries from showingWindows during the
            // loop. The default except of "" also spares windows whose Name is empty.
            for (int i = showingWindows.Count - 1; i >= 0; i--)
            {
                UIWindow w = showingWindows[i];
                if (w.Name != except)
                {
                    _Hide(w);
                }
            }
        }

        /// <summary>
        /// Each showing window gets its parent canvas order plus (sibling index + 1) *
        /// windowOrderSpan. With a container order of 100, a span of 10 and sibling index 2, the
        /// result is 100 + 3 * 10 = 130, which leaves orders 131 to 139 for that window's nested
        /// canvases.
        /// </summary>
        public void UpdateOrder()
        {
            if (windowOrderSpan > 0)
            {
                for (int i = 0; i < showingWindows.Count; i++)
                {
                    UIWindow w = showingWindows[i];
                    Canvas pc = GetParentCanvas(w.transform);
                    int newOrder = pc.sortingOrder;
                    w.SortingOrder = newOrder + (1 + w.transform.GetSiblingIndex()) * windowOrderSpan;
                }
            }
        }
        private void _Hide(UIWindow window)
        {
            // Removal happens before the close effect, so IsShowing is already false and a new
            // Show can re-add the window while the effect plays.
            showingWindows.Remove(window);
            window.WindowEffect(false, () =>
            {
                // Deactivation, OnHide and the optional Close run only once the close effect ends,
                // or at once when there is none.
                window.gameObject.SetActive(false);
                window.OnHide();
                if (window.closeWhenHide)
                {
                    window.Close();
                }
            });
        }
        private Canvas GetParentCanvas(Transform t)
        {
            // The search starts at the parent, skipping the window's own Canvas, so the order
            // comes from the enclosing container.
            t = t.parent;
            while (t && t.GetComponent<Canvas>() == null)
            {
                t = t.parent;
            }
            return t ? t.GetComponent<Canvas>() : null;
        }

        protected override void Init()
        {
            base.Init();
            for (int i = 0; i < uiPrefabsArray.Length; i++)
            {
                GameObject p = uiPrefabsArray[i];
                // Prefabs with the same name overwrite earlier entries, keyed by prefab name as
                // CreateWindow looks them up.
                loadedPrefabs[p.name] = p;
                InitPreloadedPrefab(p);
            }
            for (int i = 0; i < prefabInitPreload.Length; i++)
            {
                preloadQueueInit.Add(prefabInitPreload[i]);
            }
        }

        public override IEnumerator Prepare()
        {
            // Queued prefabs must finish preloading before resolution setup runs.
            yield return PreloadPrefabs();
            InitResolution();
            base.Prepare();
        }

        private void InitResolution()
        {
            // Works on the UIContainer of the prefab asset, not on an instance, so containers
            // instantiated afterwards inherit its resolution settings.
            UIContainer c = containerPrefab.GetComponent<UIContainer>();
            if (c)
            {
                c.InitResolution();
            }
        }
    }
}
