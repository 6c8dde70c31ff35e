/*
 * Exercises ListCtrl at start: adds twenty items, removes the first one, then gives the list three
 * Data payloads.
 */
using UnityEngine;
using System.Collections.Generic;
using Framework;

public class TestListCtrl : MonoBehaviour
{
    public ListCtrl listCtrl0;

    private void Start()
    {
        _ListCtrl();
    }

    void _ListCtrl()
    {
        List<object> data = new List<object>
        {
            new TestListCtrlItem.Data(1, "this is dallevio"),
            new TestListCtrlItem.Data(2, "this is joy"),
            new TestListCtrlItem.Data(3, "this is mario"),
        };

        for (int i = 0; i < 20; ++i)
            listCtrl0.AddItem(0);

        var item = listCtrl0.GetItem(0);
        listCtrl0.RemoveItem(item);

        // Passes TestListCtrlItem.Data objects, the type its items cast data to.
        listCtrl0.UpdateData(data);

        print("_ListCtrl");
    }
}
