/*
 * Keeps an ordered list of item GameObjects under container. Items are created from itemPrefabs by
 * integer type index and can be recycled through a per-type cache. The items list gives the
 * logical order, and each item's sibling index is kept equal to its list index, because
 * GetItemIndex and ListCtrlItem.Index read sibling indices. Adding an item fires onItemInit, and
 * caching one fires onItemReset. With defaultHandleEvent, the built-in handlers forward these to
 * the item's ListCtrlItem and bind Data[i] as its data. Created items are named by their type
 * number, and that name is what the cache parses back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Framework;
using UnityEngine.Events;

namespace Framework
{
    /**
     * attention:
     * add item with type in Add(type). use Add() to appent an item
     * 
	 * rules: use prefab template, so that no more add component needed.
	 */

	[ExecuteInEditMode]
    [AddComponentMenu("Framework/UI/ListCtrl", 100)]
    public class ListCtrl : BaseCtrl {

		//------------------------------------------------
		public GameObject[] itemPrefabs;			//the prefabs for items
		/// <summary>
		/// Children already here at Init are adopted as items, and created items are parented here.
		/// </summary>
		public RectTransform container;				//the content
		public ListDirection direction;		//the content direction: grid, horizontal, vertical, none
        /// <summary>
        /// Every ItemEvent passes the item index and a GameObject. For onItemSelect, the GameObject
        /// is the selected object inside the item, not the item root.
        /// </summary>
        public ItemEvent onItemSelect;
        public ItemEvent onItemInit;
        public ItemEvent onItemUpdate;
        public ItemEvent onItemReset;

        /// <summary>
        /// When set, removed items are deactivated and kept per type instead of destroyed. The next
        /// Add of that type reuses the most recently cached one.
        /// </summary>
        public bool useItemCache = true;      //cache items of the same type if set
        public bool defaultHandleEvent = true;

		/// <summary>
		/// Logical item order. Cached items are not in this list, although they stay children of
		/// container.
		/// </summary>
		private List<GameObject> items = new List<GameObject>();
        /// <summary>
        /// Type id mapped to a stack of inactive items. A type whose stack becomes empty is removed
        /// from the dictionary.
        /// </summary>
        private Dictionary<int, List<GameObject>> itemCaches = new Dictionary<int, List<GameObject>>();

        //------------------------------------------------
        protected override void Init() {
            base.Init();

			// The class also runs in edit mode, so the default handlers are attached only while
			// playing.
			if (defaultHandleEvent && Application.isPlaying) {
				onItemSelect.AddListener(OnListSelect);
				onItemInit.AddListener(OnListInit);
				onItemUpdate.AddListener(OnListUpdate);
				onItemReset.AddListener(OnListReset);
			}

			// Existing children are adopted in order. Their names need not be numbers, so later
			// removal destroys them instead of caching them.
			UpdateChildren();
		}

		//------------------------------------------------
		protected override void Active() {
            base.Active();
		}
		
        
		protected override void UpdateLogic() {
			base.UpdateLogic();
		}
        
		//------------------
		//if item prefabs don't exist, use $children as prefab
		void GetPrefabs() {
			// When itemPrefabs is empty, the children of a child named "prefab" become the
			// templates in child order, so type 0 is the first of them. The holder is hidden
			// either way so templates never show, and each template gets
			// BaseCtrl.AddLayoutElement.
			Transform tPrefab = transform.FindChild("prefab");
			if (itemPrefabs==null || itemPrefabs.Length==0) {
				if (tPrefab) {
					itemPrefabs = tPrefab.GetChildrenObject();
					tPrefab.gameObject.SetActive(false);
				} else if (itemPrefabs==null) {
					// With no prefabs and no holder, an empty array is set so later length checks
					// have an array to read.
					itemPrefabs = new GameObject[0];
				}
			}

			//hide if prefab
			if (tPrefab) {
				tPrefab.gameObject.SetActive(false);
			}

			if (itemPrefabs!=null) {
				for (int i = 0; i < itemPrefabs.Length; i++) {
					BaseCtrl.AddLayoutElement(itemPrefabs[i]);
				}
			}

		}

		//-------------------
		void UpdateChildren() {
            // Each Add appends and moves the child to its loop index, which keeps the container
            // order unchanged.
            items.Clear();
            for (int i = 0, imax = container.childCount; i < imax; i++)
            {
                Transform t = container.GetChild(i);
                BaseCtrl.AddLayoutElement(t.gameObject);
                Add(t.gameObject);
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy.
        /// </summary>
        public List<GameObject> Items {
            get {
                return items;
            }
        }

		public int ItemCount {
			get { return items.Count; }
		}

		//-------------------
        public IList<object> Data {
            get;
            set;
        }

        //-------------------
        public GameObject Add(int type = 0, int i = -1) {
            GameObject item = _AddItem(type);
            if (item) {
                Add(item, i);
            }
            return item;
		}
		
		public T Add<T>(int type = 0, int i = -1) where T : Component {
			GameObject go = Add(type, i);
			if (go) {
				return go.GetComponent<T>();
			} else {
				return null;
			}
		}

		public ListCtrlItem AddItem(int type = 0, int i = -1) {
			return Add<ListCtrlItem>(type, i);
		}

        /// <summary>
        /// An object already in the list is ignored. With three items [a, b, c], calling Add(go, 1)
        /// gives [a, go, b, c], and go becomes sibling 1. An index other than -1 outside 0..Count
        /// makes List.Insert throw.
        /// </summary>
        public void Add(GameObject go, int i = -1) {
			if (items.Contains(go))
			{
                
                return;
            }

            if (i == -1) {
                i = items.Count;
                items.Add(go);
            } else {
                items.Insert(i, go);
            }
            go.transform.SetSiblingIndex(i);    //Sibling: Siblings are objects that have the same parent (such as child objects that both descend from the same parent).
            // GetItemIndex climbs to the first ancestor carrying this tag, so every item root
            // needs it.
            go.tag = "UIItem";    //readd tag

            // Init is preferred, and Update fires only if onItemInit is null. Items reused from
            // the cache are initialised again here.
            if (onItemInit != null) {
                onItemInit.Invoke(i, go);
            } else if (onItemUpdate != null) {
                onItemUpdate.Invoke(i, go);
            }
		}
		
        //remove an item at i, or all items
        public void Remove(int i = -1) {
            if (i != -1) {
                GameObject go = Get(i);
                if (go) {
                    Remove(go);
                }
            } else {
                // Walks backwards because caching moves each item to the last sibling. For [a, b,
                // c], c resets at index 2, then b at 1 before it moves behind c, then a at 0.
                // Every reset therefore sees its correct index while items still holds them all.
                for (int idx = items.Count - 1; idx >= 0; idx--) {
                    DestroyItem(items[idx]);
                }
				items.Clear();
			}
		}
		
		/// <summary>
		/// The item is cached or destroyed before it leaves the list, so OnListReset can still find
		/// it through Get.
		/// </summary>
		public void Remove(GameObject go) {
			DestroyItem(go);
			items.Remove(go);
		}

		public void RemoveItem(ListCtrlItem item) {
			Remove(item.gameObject);
		}
		
		//------------------
        public GameObject Get(int i) {
            // An out-of-range index gives null rather than throwing.
            if (i >= 0 && i < items.Count) {
                return items[i];
            } else {
                return null;
            }
        }

        public T Get<T>(int i) where T : Component {
            if (i >= 0 && i < items.Count) {
                return items[i].GetComponent<T>();
            } else {
                return null;
            }
        }

        public ListCtrlItem GetItem(int i) {
            return Get<ListCtrlItem>(i);
        }

        /// <summary>
        /// Walks up from go to the first object tagged "UIItem", including go itself, and returns
        /// that object's sibling index. A button inside item 2 gives 2. If no tagged ancestor
        /// exists, the result is -1.
        /// </summary>
        public int GetItemIndex(GameObject go) {
            Transform t = go.transform;
            
            while (t && t.tag != "UIItem") {
                t = t.parent;
            }
            
            if (t) {
                return t.GetSiblingIndex();
            } else {
                return -1;
            }
        }

        //-------------------------
        public void OnItemSelect() {
            // Called by ListCtrlItem.EmitSelect from its buttons. The index comes from the item
            // that contains the selected object.
            GameObject go = UISystem.CurrentSelectedGameObject;
            if (onItemSelect != null && go) {
                onItemSelect.Invoke(GetItemIndex(go), go);
            }
        }

		//update item at i, set its data first if data is given
		//------------------
        public void UpdateItem(int i, object data = null) {
            // Data is stored only when data is given and i is below Data.Count. The update event
            // still fires either way, and it passes null for an out-of-range i.
            if (data != null && i< Data.Count) {
				Data[i] = data;
                ListCtrlItem item = GetItem(i);
				if ( item ) {
					item.data = data;
				}
			}

			if (onItemUpdate != null) {
				onItemUpdate.Invoke(i, Get(i));
			}
		}

        /// <summary>
        /// Refires update for every item without changing any data.
        /// </summary>
        public void UpdateAll() {
			for (int i = 0; i < items.Count; i++) {
				UpdateItem(i);
			}
		}

		//rebuild items for the data, if data is null, then use current data
		public void UpdateData(IList<object> data = null) {
			if (data != null) {
				Data = data;
			}
			// Every current item is cached or destroyed, and then one type-0 item is added per
			// entry. Type-0 items cached as [c, b, a] are popped a first, so the new item 0 reuses
			// the old item 0. With five cached and three entries, two items stay cached.
			Remove();
			for (int i = 0; i < Data.Count; i++) {
				Add();
			}
		}

        //---- private ---------
        //if found cache, return cached item, else clone a new one
        GameObject _AddItem(int type) {
            GameObject go = null;
            if (useItemCache) {
                go = GetItemCache(type);
                if (go) {
                    return go;
                }
			}
			
            GameObject prefab = GetPrefab(type);
            if (prefab) {
                // The clone is created beside its template and then moved under container. It is
                // activated because the template may sit under the hidden holder. Its name becomes
                // the type number that caching later parses.
                go = UnityEngine.Object.Instantiate(prefab, prefab.transform.parent);
                
                go.transform.SetParent(container);
                go.name = type.ToString();
                go.SetActive(true);
                return go;
            } else {
                Debug.LogError("item prefab is not set for type " + type + ".");
                return null;
            }
        }

        /// <summary>
        /// Pops the most recently cached item of this type and reactivates it. Returns null when
        /// none is cached.
        /// </summary>
        GameObject GetItemCache(int type) {
            if (itemCaches.ContainsKey(type)) {
                List<GameObject> caches = itemCaches[type];
                if (caches.Count > 0) {
                    GameObject item = caches[caches.Count - 1];
                    caches.RemoveAt(caches.Count - 1);
                    if (caches.Count == 0) {
                        itemCaches.Remove(type);
                    }
                    PauseItem(item, false);
                    return item;
                }
            }
            return null;
        }

        void AddItemCache(GameObject go) {
            // DestroyItem has already confirmed that the name parses, so int.Parse does not fail
            // here.
            int type = int.Parse(go.name);

            List<GameObject> caches = null;
            if (! itemCaches.ContainsKey(type)) {
                caches = new List<GameObject>();
                itemCaches[type] = caches;
            } else {
                caches = itemCaches[type];
            }
            caches.Add(go);
        }

        /// <summary>
        /// With useItemCache off, every removed item is destroyed.
        /// </summary>
        void DestroyItem(GameObject go) {
            int type;
            // Only items named by their type id can be reused by type; adopted children named
            // otherwise are destroyed.
            if (useItemCache && int.TryParse(go.name, out type)) {
                PauseItem(go, true);

                //then cache it
                AddItemCache(go);
            } else {
                UnityEngine.Object.Destroy(go);
            }
        }

        /// <summary>
        /// Pausing fires onItemReset and cancels pending Invoke calls on the item's MonoBehaviours,
        /// so timers do not run while it is cached. It then moves the item behind the used ones and
        /// deactivates it. Unpausing only reactivates it.
        /// </summary>
        void PauseItem(GameObject go, bool pause) {
            if (pause) {
                if (onItemReset != null) {
                    onItemReset.Invoke(GetItemIndex(go), go);
                }
                MonoBehaviour[] mbs = go.GetComponentsInChildren<MonoBehaviour>();
                if (mbs != null) {
                    for (int i = 0; i < mbs.Length; i++) {
                        mbs[i].CancelInvoke();
                    }
                }
                go.transform.SetAsLastSibling();    //move cached items behind the used ones
            }

            go.SetActive(! pause);
        }

        GameObject GetPrefab(int i) {
            // An unknown type gives null, which makes _AddItem log an error.
            if (i >= 0 && i < itemPrefabs.Length) {
                return itemPrefabs[i];
            } else {
                return null;
            }
        }

        //--------------
        protected virtual void OnListSelect(int i, GameObject go) {
            // Expects the item to carry a ListCtrlItem, which OnListInit supplies. The item
            // receives the name of the selected object.
            GameObject itemGO = Get(i);
            if (itemGO) {
                ListCtrlItem item = itemGO.GetComponent<ListCtrlItem>();
                item.OnSelect(go.name);
            }
        }

        protected virtual void OnListInit(int i, GameObject go) {
            GameObject itemGO = Get(i);
			if (itemGO) {
				ListCtrlItem item = itemGO.GetAddComponent<ListCtrlItem>();
				// Linking the list lets the item's buttons report back to OnItemSelect. When i is
				// beyond Data, the item keeps its current data, which is null for items reset
				// before reuse.
				item.list = this;
                //init listitem data
                if (Data!=null && i< Data.Count) {
                    item.data = Data[i];
                }
                item.OnInit();
            }
        }

        protected virtual void OnListUpdate(int i, GameObject go) {
            GameObject itemGO = Get(i);
            if (itemGO) {
                ListCtrlItem item = itemGO.GetComponent<ListCtrlItem>();
                item.OnUpdate();
            }
        }

        protected virtual void OnListReset(int i, GameObject go) {
            GameObject itemGO = Get(i);
            if (itemGO) {
                ListCtrlItem item = itemGO.GetComponent<ListCtrlItem>();
                item.OnReset();
                // A cached item holds no data reference until it is initialised again.
                item.data = null;   //clear ref
            }
        }

        //------------------------
        public enum ListDirection
		{
			None,
			Horizontal,
			Vertical,
			Grid
		}

        [System.Serializable]
        public class ItemEvent: UnityEvent<int, GameObject>{ //can not be expose in inspector, so define a new one
            //i: index, go: item game object
        }
    }
}
