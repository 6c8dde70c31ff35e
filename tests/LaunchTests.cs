using System.Linq;
using Framework;
using UnityEngine;
using Xunit;

/// <summary>G1: the start object launches App, the systems prepare in order, the start screen shows.</summary>
public class LaunchTests
{
    [Fact]
    public void StartObjectLaunchesAppAndShowsStartScreen()
    {
        Harness.Launch();
        var order = Harness.Logs.Where(l => l.EndsWith("ms.")).Select(l => l.Split(' ')[0]).ToArray();
        Assert.Equal(new[] { "AssetSystem", "ConfigSystem", "DataSystem", "UISystem", "SoundSystem", "SDKSystem", "NetSystem" }, order);
        Assert.Contains("app started.", Harness.Logs);
        Assert.True(App.Started);
        Assert.True(App.UI.IsShowing("UIStart"));
        Assert.Contains("[BtnPlay] Play", Engine.Screen());
        Assert.Empty(Harness.Errors);
    }
}
