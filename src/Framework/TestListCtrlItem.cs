/*
 * List item used to exercise ListCtrl. It logs each lifecycle callback, fills its id and desc
 * texts from a Data payload, and turns button selections into operations on its owning list.
 */
using System;
using UnityEngine;

namespace Framework
{
    public class TestListCtrlItem : ListCtrlItem
    {
        /// <summary>
        /// Payload the list hands to each item through data; i fills the id text and desc fills the
        /// desc text.
        /// </summary>
        public class Data
        {
            public int i;
            public string desc;

            public Data(int i, string desc)
            {
                this.i = i;
                this.desc = desc;
            }
        }

        public override void OnInit()
        {
            print(string.Format("TestListCtrlItem[{0}] OnInit", Index));
            var time = GetChild<TextCtrl>("time");
            // Stamps minutes:seconds.milliseconds at init; OnUpdate overwrites it with a fixed
            // marker, so the two cases can be told apart on screen.
            time.SetTextRaw(DateTime.Now.ToString("mm:ss.fff"));
            // Direct cast: a null payload leaves the id and desc texts as they were, and a payload
            // of any other type throws.
            var d = (Data) data;
            if (d == null)
                return;
            GetChild<TextCtrl>("id").SetTextRaw(d.i.ToString());
            GetChild<TextCtrl>("desc").SetTextRaw(d.desc);
        }

        public override void OnReset()
        {
            print(string.Format("TestListCtrlItem[{0}] OnReset", Index));
        }

        public override void OnUpdate()
        {
            print(string.Format("TestListCtrlItem[{0}] OnUpdate", Index));
            var time = GetChild<TextCtrl>("time");
            time.SetTextRaw("Updated!");
            var d = (Data) data;
            if (d == null)
                return;
            GetChild<TextCtrl>("id").SetTextRaw(d.i.ToString());
            GetChild<TextCtrl>("desc").SetTextRaw(d.desc);
        }

        public override void OnSelect(string name)
        {
            print(string.Format("TestListCtrlItem[{0}] OnSelect[{1}]", Index, name));
            if (name == "btnRemove")
            {
                list.RemoveItem(this);
            }

            if (name == "btnInsert")
            {
                list.AddItem(0, Index + 1);
            }

            if (name == "btnUpdate")
            {
                // Gives this item a fixed Data(999, "Updated") payload through the list.
                list.UpdateItem(Index, new TestListCtrlItem.Data(999, "Updated"));
            }
        }
    }
}
