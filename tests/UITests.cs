/*
 * Drives the start screen, guide, dialogs, tips, UI containers and debug console through the host
 * API, checking outcomes through screen text, App state and Harness.Errors. Each test starts from
 * Harness.Launch, and one relaunches to show a setting persists.
 */
using Framework;
using UnityEngine;
using Xunit;

/// <summary>G2 start screen (sound, guide) and F4 UI system (dialogs, tips, debug overlay), driven through the host API.</summary>
public class UITests
{
    [Fact]
    public void SoundToggleIsSavedAndMirroredByTheIcon()
    {
        Harness.Launch();
        Assert.DoesNotContain("Sound off", Engine.Screen());
        Engine.Click("BtnSound");
        // Clicking BtnSound shows the SoundOff icon; the relaunch then shows the off state is
        // stored, and a second click clears both the flag and the icon.
        Assert.Contains("SoundOff: Sound off", Engine.Screen());
        Harness.Relaunch();
        Assert.False(App.Sound.Enabled);
        Assert.Contains("SoundOff: Sound off", Engine.Screen());
        Engine.Click("BtnSound");
        Assert.True(App.Sound.Enabled);
        Assert.DoesNotContain("Sound off", Engine.Screen());
    }

    [Fact]
    public void GuidePagesAndItsHideKeepsTheFirstRunProfile()
    {
        Harness.Launch();
        Engine.Click("BtnAsk");
        Assert.Contains("pages/content/2/title: Page 3", Engine.Screen());
        Assert.Contains("<x> tabs/0", Engine.Screen());
        Engine.Drag("UIGuide/pages", -100, 0);
        Engine.Wait(1f);
        // A leftward drag of 100 units plus a second of settling moves the highlighted tab from 0
        // to 1.
        Assert.Contains("<x> tabs/1", Engine.Screen());
        Engine.Click("UIGuide/BtnHide");
        Assert.DoesNotContain("UIGuide", Engine.Screen());
        // Hiding the guide leaves GuideStep at 0, so Play then shows UIDialogUserEdit within two
        // seconds.
        Assert.Equal(0, App.Data.GuideStep);
        Engine.Click("BtnPlay");
        Engine.Wait(2f);
        Assert.True(App.UI.IsShowing("UIDialogUserEdit"));
        Assert.Empty(Harness.Errors);
    }

    [Fact]
    public void TwoButtonDialogRunsTheChosenCallbackAndHides()
    {
        Harness.Launch();
        var chosen = "";
        UIDialog.ShowDialog2("Go on?", null, "No", () => chosen += "no", "Yes", () => chosen += "yes");
        Engine.Wait(0.5f);
        Assert.Contains("[bg/BtnNegative] No", Engine.Screen());
        Engine.Click("bg/BtnPositive");
        // Both callbacks append to one string, so exactly "yes" shows that only the positive
        // callback ran, and ran once.
        Assert.Equal("yes", chosen);
        Assert.DoesNotContain("Go on?", Engine.Screen());
    }

    [Fact]
    public void APreloadedViewIsKeptInTheCache()
    {
        Harness.Launch();
        App.UI.PreloadPrefab("UIDialogMoney");
        Engine.Wait(0.2f);
        // The field is looked up by name, so renaming loadedPrefabs in AssetBasedSystem makes
        // GetField return null and the test throw.
        var cache = (System.Collections.Generic.Dictionary<string, GameObject>)typeof(AssetBasedSystem<GameObject>)
            .GetField("loadedPrefabs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(App.UI);
        // Assert.Same shows that LoadPrefab hands back the cached object rather than a new load.
        Assert.Same(App.UI.LoadPrefab("UIDialogMoney"), cache["UIDialogMoney"]);
    }

    [Fact]
    public void TipIsGoneAfterItsTween()
    {
        Harness.Launch();
        Engine.Click("BtnRank");
        Assert.Contains("text: Not available yet.", Engine.Screen());
        // It keeps rising after its first second.
        var tip = Engine.Find("UIContainer2/UITip").transform;
        Engine.Wait(1.5f);
        Assert.True(tip.localPosition.y > 100f);
        Engine.Wait(2f);
        // By 3.5 seconds the tip has left the screen.
        Assert.DoesNotContain("Not available yet.", Engine.Screen());
    }

    [Fact]
    public void AContainerLeavingALevelHeldByAnotherLeavesThatOneRegistered()
    {
        Harness.Launch();
        var held = App.UI.GetContainer(UIShowLevel.Framework);
        Object.Destroy(App.UI.AddContainer(UIShowLevel.Framework).gameObject);
        Engine.Wait(0.1f);
        // Destroying a second container added at the Framework level does not unregister the one
        // already held there.
        Assert.Same(held, App.UI.GetContainer(UIShowLevel.Framework));
        var other = App.UI.AddContainer(UIShowLevel.Framework);
        App.UI.ChangeContainerLevel(other, 7);
        // Moving the other container to level 7 leaves the Framework registration untouched.
        Assert.Same(held, App.UI.GetContainer(UIShowLevel.Framework));
        Assert.Same(other, App.UI.GetContainer(7));
    }

    [Fact]
    public void TypedDebugCommandReachesItsListener()
    {
        Harness.Launch();
        Common.SetDebug();
        UIDebug.ShowDebug(true);
        Debug.Log("collected line");
        Engine.Click("BtnConsole");
        Assert.Contains("collected line", Engine.Screen());
        // A line logged on a worker thread reaches the console on the main thread's next frame.
        var worker = new System.Threading.Thread(() => Debug.Log("worker line"));
        worker.Start();
        worker.Join();
        Assert.DoesNotContain("worker line", UIDebug.active.textLog.text);
        Engine.Wait(0.1f);
        Assert.Contains("worker line", Engine.Screen());
        object[] got = null;
        EventDelegate once = null;
        // The first listener removes itself during dispatch, yet the second still receives "give
        // 5" as {"give", "5"}.
        once = a => Common.OffEvent("debug_cmd", once);
        Common.OnEvent("debug_cmd", once);
        Common.OnEvent("debug_cmd", a => got = a);
        Engine.Type("console/input", "give 5");
        Engine.Click("BtnCmd");
        Assert.Equal(new object[] { "give", "5" }, got);
    }
}
