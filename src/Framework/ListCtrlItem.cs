/*
 * Base for the items ListCtrl manages. ListCtrl sets list and data and calls OnInit, OnUpdate,
 * OnReset and OnSelect, which subclasses override. Active hooks every child Button, including
 * inactive ones, to EmitSelect, which asks the owning list to report the currently selected
 * object.
 */
using UnityEngine;

namespace Framework
{
    //ListCtrl item, pass necessary data in ListCtrl into its items
	public class ListCtrlItem : BaseCtrl {
        [HideInInspector]
        public ListCtrl list;
        public object data;
        //------------------------
        //data may use other types
        public JsonObject JsonData {
            get {
                // Throws InvalidCastException when data holds another non-null type, and gives
                // null when data is null.
                return (JsonObject)data;
            }
        }

        public int Index {
            get {
                // Equals the list index as long as ListCtrl keeps the sibling order aligned.
                return transform.GetSiblingIndex();
            }
        }

        public int ItemType {
            get {
                // Throws for items not named by a number, such as adopted children.
                return int.Parse(name);
            }
        }

        public virtual void OnSelect(string name) {
        }

        public virtual void OnInit() {
        }

        public virtual void OnUpdate() {
		}

		public virtual void OnReset() {
		}

        public void EmitSelect() {
            if (list) {
                list.OnItemSelect();
            }
        }

		//----protected -----------
		override protected void Active() {
			base.Active();
			UnityEngine.UI.Button[] allBtns = GetComponentsInChildren<UnityEngine.UI.Button>(true);
            foreach (UnityEngine.UI.Button btn in allBtns) {
                btn.onClick.AddListener(EmitSelect);
            }
		}
	}
}
