using System.Collections.Generic;
using System.Linq;
using Framework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>F5: the controls as the framework's test scripts join them, driven through the host API.</summary>
public class ControlTests
{
    static string Text(GameObject item, string name)
    {
        return item.transform.Find(name).GetComponent<Text>().text;
    }

    [Fact]
    public void ListCtrlAddsRemovesUpdatesAndSelectsByButton()
    {
        Harness.Launch("TestListCtrl");
        var list = Engine.Find("list").GetComponent<ListCtrl>();
        // 20 items added, one removed, then rebuilt for 3 data: the other items wait in the cache.
        Assert.Equal(new[] { "1", "2", "3" }, list.Items.Select(i => Text(i, "id")));
        Assert.Equal(20, list.container.childCount);
        Assert.Contains("_ListCtrl", Harness.Logs);

        Engine.Click("btnUpdate");
        Assert.Contains("TestListCtrlItem[2] OnSelect[btnUpdate]", Harness.Logs);
        Assert.Equal("999", Text(list.Get(2), "id"));
        Assert.Equal("Updated!", Text(list.Get(2), "time"));

        Engine.Click("btnInsert");
        Assert.Equal(4, list.ItemCount);
        Assert.Null(list.GetItem(3).data);
        Engine.Click("btnRemove");
        Assert.Equal(3, list.ItemCount);
        Assert.Empty(Harness.Errors);

        // A list whose content already holds a child not named by a type id adopts and removes it.
        Object.Instantiate(list.Get(0).transform.Find("desc").gameObject, list.container).name = "header";
        var copy = Object.Instantiate(list.gameObject).GetComponent<ListCtrl>();
        Engine.Wait(0.1f);
        copy.UpdateData(new List<object> { null });
        Assert.Equal(1, copy.ItemCount);
        Assert.Empty(Harness.Errors);
    }

    [Fact]
    public void TabCtrlShowsThePageOfTheChosenTab()
    {
        Harness.Launch("TestTabCtrl");
        var pages = Engine.Find("TestTabCtrl/page").transform;
        Assert.True(pages.Find("0").gameObject.activeSelf);
        Engine.Click("tabs/2");
        Assert.Equal(2, Engine.Find("tabs").GetComponent<TabCtrl>().CurSel);
        Assert.Equal(new[] { false, false, true }, pages.GetChildrenObject().Select(p => p.activeSelf));
    }

    [Fact]
    public void PageCtrlMovesToTheNextPageOnASwipe()
    {
        Harness.Launch("UITestFramework");
        var go = (GameObject)Object.Instantiate(App.Asset.Load(Harness.Repo + "/tests/controls.ab", "pages"));
        var pages = go.GetComponent<PageCtrl>();
        var shown = new List<int>();
        pages.onPage.AddListener(shown.Add);
        Engine.Wait(0.1f);
        Assert.Equal(3, pages.TotalPage);
        Engine.Drag("pages(Clone)", -60, 0);
        Engine.Wait(2f);
        Assert.Equal(1, pages.CurSel);
        Assert.Equal(new[] { 1 }, shown);
        Assert.Equal(0.5f, pages.scrollRect.normalizedPosition.x, 2);

        // A page set on the first frame, before the total is measured, is kept.
        var later = ((GameObject)Object.Instantiate(App.Asset.Load(Harness.Repo + "/tests/controls.ab", "pages"))).GetComponent<PageCtrl>();
        later.SetCurPage(2, false);
        Engine.Wait(0.1f);
        Assert.Equal(2, later.CurSel);
    }

    [Fact]
    public void SlideCtrlReportsDirectionAndDoubleClick()
    {
        Harness.Launch("TestSlideCtrl");
        var slide = Engine.Find("area").GetComponent<SlideCtrl>();
        var seen = new List<string>();
        slide.onSlide.AddListener(d => seen.Add(d.ToString()));
        slide.onDoubleClick.AddListener(() => seen.Add("double click"));
        Engine.Drag("area", 0, -40);
        Engine.Wait(1f);
        Engine.Drag("area", 5, 5);
        Engine.Wait(1f);
        Engine.Click("area");
        Engine.Click("area");
        Assert.Equal(new[] { "Down", "double click" }, seen);
    }

    [Fact]
    public void ButtonCtrlFiresOnReleaseRepeatsWhileHeldAndIgnoresShortPresses()
    {
        Harness.Launch("UITestCtrl");
        var button = Engine.Find("ButtonCtrl").GetComponent<ButtonCtrl>();
        System.Func<int> fired = () => Harness.Logs.Count(l => l == "this is ButtonCtrl");
        Engine.Click("ButtonCtrl");
        Assert.Equal(1, fired());
        Engine.Wait(0.1f);
        Assert.Contains("Fire1 down", Harness.Logs);

        button.activateWhenUp = false;
        button.activateInterval = 0.25f;
        button.OnPointerDown(null);
        Engine.Wait(1.1f);
        button.OnPointerUp(null);
        button.OnPointerClick(null);
        Engine.Wait(1f);
        Assert.Equal(1 + 5, fired());

        button.checkClickTime = 0.5f;
        Engine.Click("ButtonCtrl");
        Engine.Wait(1f);
        Assert.Equal(6, fired());

        // Pressed, dragged off and released outside: no click, and nothing stays held.
        button.checkClickTime = 0f;
        button.activateWhenUp = true;
        button.OnPointerDown(null);
        button.OnPointerExit(null);
        button.OnPointerUp(null);
        Engine.Wait(0.1f);
        Assert.False(button.Down);
        Assert.False(UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetButton("Fire1"));
        Assert.Equal(6, fired());
    }

    [Fact]
    public void JoystickDragSetsTheVirtualAxes()
    {
        Harness.Launch("TestJoystick");
        var role = Engine.Find("role").transform;
        var axes = new List<Vector2>();
        Engine.Ticked += (dt, udt) => axes.Add(VirtualJoystick.Axis);
        Engine.Drag("stick", 100, 0);
        Assert.Equal(1f, axes.Max(a => a.x));
        Assert.Equal(Vector2.zero, VirtualJoystick.Axis);
        Assert.True(role.position.x > 1f);
        Assert.Equal(0f, role.position.y);

        Engine.Click("BtnSwitch");
        axes.Clear();
        Engine.Drag("fan", 10, -40);
        // The fan snaps to the nearest of four directions; the last frame is after the release.
        Assert.Equal(new Vector2(0, -1), axes[axes.Count - 2]);
        // The exact down-left diagonal is a region boundary: it snaps too.
        Engine.Drag("fan", -40, -40);
        Assert.Equal(new Vector2(0, -1), axes[axes.Count - 2]);
        // With the default zero dead zone a touch at the centre has no direction and moves nothing.
        var fan = Engine.Find("fan");
        fan.SetActive(false);
        var still = Object.Instantiate(fan, role.parent).GetComponent<VirtualJoystick>();
        still.buttonParam = "0";
        still.gameObject.SetActive(true);
        Engine.Wait(0.1f);
        Engine.Click("fan(Clone)");
        still.gameObject.SetActive(false);
        Assert.Empty(Harness.Errors);

        // The cross takes its bar width and dead zone as fractions of the radius (0.4;0.2 of 50).
        Engine.Click("BtnSwitch");
        Engine.Drag("cross", 10, -40);
        Assert.Equal(new Vector2(0, -1), axes[axes.Count - 2]);
    }
}
