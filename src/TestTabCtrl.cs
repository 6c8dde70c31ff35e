/*
 * On Awake, gives the tab control the children of the "page" child as pages, selects tab 0 and
 * shows it; selection changes are printed.
 */
using UnityEngine;

using UnityEngine.UI;
using Framework;

public class TestTabCtrl : MonoBehaviour
{
	public TabCtrl tabCtrl;

	public void OnSelectChanged(int i, bool b)
	{
		print("tab sel:" + i + ", " + b);
	}

	void Awake()
	{
		tabCtrl.pages = transform.FindChild("page").GetChildrenObject();

		tabCtrl.CurSel = 0;
		tabCtrl.ShowPage(0);
	}
}
