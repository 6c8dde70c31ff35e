/*
 * Makes a ScrollRect snap to fixed-size pages. Page size comes from this object's rect or from
 * initPageSize. The page count per axis is content size divided by page size, measured at the end
 * of a frame by a coroutine. Pages are numbered row by row from the top left, while normalized y
 * counts from the bottom. Drags move freely, and on drag end MoveToNear picks the nearest page.
 * Each UpdateLogic eases toward that target and fires onPage when the target page changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace Framework
{
    //PageCtrl use a scrollrect for paging, children are all pages, and must have fixed size
	[ExecuteInEditMode]
    [AddComponentMenu("Framework/UI/PageCtrl", 100)]
    
	public class PageCtrl : BaseCtrl, IBeginDragHandler, IEndDragHandler {
        [Serializable]
		public class PageEvent: UnityEngine.Events.UnityEvent<int>{
        }

        public  ScrollRect scrollRect;
		public float moveSpeed = 4f;
        [Tooltip("Sensitivity of changing page")]
        public float sensitivity = 0;
        /// <summary>
        /// A value of -1 uses this object's rect size on that axis, and 0 turns paging off on that
        /// axis. The default pages horizontally only.
        /// </summary>
        public Vector2 initPageSize = new Vector2(-1, 0);  //if x or y is zero, then don't move in the direction

		public PageEvent onPage;
		
        /// <summary>
        /// In ScrollRect normalized coordinates, (0, 1) is the top left.
        /// </summary>
        protected Vector2 targetNormalizedPosition = new Vector2(0f, 1f);
        /// <summary>
        /// Kept as floats: content 1000 wide with pages 250 wide gives 4. An axis that is not paged
        /// keeps 1.
        /// </summary>
        protected Vector2 pageTotal = Vector2.one;
		protected Vector2 pageSize = new Vector2(-1, 0);
        public int TotalPage {
            get {
                return TotalPageX*TotalPageY;
            }
        }

        public int TotalPageX {
            get {
                return Mathf.RoundToInt(pageTotal.x);
            }
        }

        public int TotalPageY {
            get {
                return Mathf.RoundToInt(pageTotal.y);
            }
        }

		/// <summary>
		/// Read from the target rather than the live scroll position, so it reports the destination
		/// while moving.
		/// </summary>
		public int CurSel {
			get {
				return GetCurPage();
			}
			set {
				SetCurPage(value, true);
			}
		}
		
		public bool Enabled {
			get {
				return scrollRect.enabled;
			}
			set {
				scrollRect.enabled = value;
			}
		}
        
		public bool Moving {
			get {
				Vector2 pos = scrollRect.normalizedPosition;
				return Mathf.Abs(pos.x - targetNormalizedPosition.x)>0.0001 || Mathf.Abs(pos.y - targetNormalizedPosition.y)>0.0001;
			}
		}

        //use a coroutine to update total, because after fixed update the content rect size has been computed
        public void UpdateTotal() {
			if (! updateTotal) {
				updateTotal = true;
				// The updateTotal flag keeps at most one measuring coroutine running.
				StartCoroutine(UpdateTotalCo());
			}
		}

        public virtual void SetCurPage(int i, bool move = true) {
            Setup(); //if not awake, setup first
            if (updateTotal) {
                // The total is not measured yet, so UpdateTotalCo sets this page again after it.
                pendingPage = i;
                pendingMove = move;
            }

            // With 3×2 pages and i = 4, x is 1 and y is 2 − 1 − 1 = 0, giving target (0.5, 0): the
            // middle of the bottom row.
            i = Mathf.Clamp(i, 0, TotalPage - 1);
            
            int totalX = TotalPageX;
            int totalY = TotalPageY;
			int x = i%totalX;
			int y = totalY -1 - i/totalX;

            float normX = totalX <= 1 ? 0 : x*1f/(totalX-1);
            float normY = totalY <= 1 ? 0 : y*1f/(totalY-1);
            targetNormalizedPosition.Set(normX, normY);

            // Without move, it jumps at once. Otherwise UpdateLogic eases toward the target.
            if (! move) {
                scrollRect.normalizedPosition = targetNormalizedPosition;
            }
        }

        public T GetPage<T>(int i) {
            Transform children = scrollRect.content.transform;
            if (i >=0 && i< children.childCount) {
                return children.GetChild(i).GetComponent<T>();
            } else {
                return default(T);
            }
        }

        //------------------------
        protected virtual int GetCurPage() {
			// This inverts SetCurPage. A target of (0.5, 0) with 3×2 pages gives curX 1 and curY 2
			// − 1 − 0 = 1, so page 4. An axis with page size 0 counts as 0.
			int curX = pageSize.x == 0 ? 0 : Mathf.RoundToInt(targetNormalizedPosition.x*(TotalPageX-1));
			int curY = pageSize.y == 0 ? 0 : TotalPageY - 1 - Mathf.RoundToInt(targetNormalizedPosition.y*(TotalPageY-1));
            return curX + curY * TotalPageX;
		}

        //move to nearest page, use sensitivity to find the new page
        void MoveToNear() {
            Vector2 pos = scrollRect.normalizedPosition;
            if (sensitivity > 0) {
                // Sensitivity extrapolates the drag. Starting at 0.3 and ending at 0.4 with
                // sensitivity 2 gives 0.6. With three pages that rounds to 1.2 and then 1, divided
                // by 2, so the target is 0.5.
                pos += (pos - startDragPosition) * sensitivity;
            }

            if (pageSize.x > 0) {
                int max = Mathf.RoundToInt(pageTotal.x) - 1;
                targetNormalizedPosition.x = max > 0 ? Mathf.Round(pos.x * max) / max : 0;
                targetNormalizedPosition.x = Mathf.Clamp(targetNormalizedPosition.x, 0, 1);
            } else {
                // An axis that is not paged is pinned to 0.
                targetNormalizedPosition.x = 0;
            }

            if (pageSize.y > 0) {
                int max = Mathf.RoundToInt(pageTotal.y) - 1;
                targetNormalizedPosition.y = max > 0 ? Mathf.Round(pos.y * max) / max : 0;
                targetNormalizedPosition.y = Mathf.Clamp(targetNormalizedPosition.y, 0, 1);
            } else {
                targetNormalizedPosition.y = 0;
            }
        }

        void UpdatePageSize() {
            Vector2 defaultSize = GetComponent<RectTransform>().GetSize();

            if (initPageSize.x == -1) {
                pageSize.x = defaultSize.x;
            } else {
                pageSize.x = initPageSize.x;
            }

			if (initPageSize.y == -1) {
				pageSize.y = defaultSize.y;
			} else {
				pageSize.y = initPageSize.y;
			}

			// Without vertical paging, the target is fixed to the bottom.
			if (pageSize.y == 0) {
				targetNormalizedPosition.y = 0;
			}
        }

        void Setup() {
			// Runs once, from Active or from the first SetCurPage.
			if (!setup) {
				setup = true;
				UpdatePageSize();
				UpdateTotal();
			}
        }

		//---------------------------
		void _UpdateTotal() {
			if (scrollRect.content) {
				Vector2 size = scrollRect.content.GetSize();
				
				if (pageSize.x > 0 ) {
					pageTotal.x = size.x / pageSize.x;
				}

				if (pageSize.y > 0) {
					pageTotal.y = size.y / pageSize.y;
				}
			}
		}

		bool setup;
		bool updateTotal;
		int pendingPage = -1;
		bool pendingMove;

		/// <summary>
		/// Waits for the end of the frame so the content layout has its size. It then replays any
		/// page requested meanwhile. A pendingPage of -1 means none.
		/// </summary>
		IEnumerator UpdateTotalCo() {
			yield return new WaitForEndOfFrame();
			_UpdateTotal();
			updateTotal = false;
			if (pendingPage != -1) {
				SetCurPage(pendingPage, pendingMove);
				pendingPage = -1;
			}
		}

        //------------------
		int lastPage;
        bool dragging;
        Vector2 startDragPosition = Vector2.zero;

        public void OnBeginDrag(PointerEventData eventData) {
            dragging = true;
            // The start position feeds the sensitivity in MoveToNear, and the dragging flag pauses
            // easing.
            startDragPosition = scrollRect.normalizedPosition;
        }

        public void OnEndDrag(PointerEventData eventData) {
            dragging = false;
            MoveToNear();
        }

        //---------------------
		protected override void Init() {
            base.Init();

			if (! scrollRect) {
                scrollRect = GetComponent<ScrollRect>();
            }
        }

        protected override void Active() {
            base.Active();
            Setup();
        }

        protected override void UpdateLogic() {
            base.UpdateLogic();

			if (!dragging && TotalPage > 0) {
				// Each frame covers deltaTime × moveSpeed of the remaining distance. At 60 fps
				// with speed 4, that is about 7%, so the approach slows as it nears the target.
				scrollRect.normalizedPosition = Vector2.Lerp(scrollRect.normalizedPosition,
                                                             targetNormalizedPosition,
				                                             Time.deltaTime * moveSpeed);
			}

			int i = CurSel;
			if (lastPage != i) {
				lastPage = i;
				if (onPage != null) {
					onPage.Invoke(i);
				}
			}
		}
    }
}
