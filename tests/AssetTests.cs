/*
 * Launches the TestAssetSystem scene, then checks its log lines and the tags of the objects it
 * loaded by each kind of address. It also loads a bundle asset synchronously through App.Asset and
 * requests a file that does not exist. No errors may be logged.
 */
using Framework;
using UnityEngine;
using Xunit;

/// <summary>F2: the asset layer as TestAssetSystem joins it: res://, s://, a file path, async, bundles.</summary>
public class AssetTests
{
    [Fact]
    public void TestAssetSystemLoadsEveryKindOfUrl()
    {
        Harness.Launch("TestAssetSystem");
        Assert.Contains("test:this is a test file.", Harness.Logs);
        Assert.Contains("LoadWWW.Load:this is a test file.", Harness.Logs);
        Assert.Contains("AssetLoader.LoadAsync:this is a test file.", Harness.Logs);
        foreach (var name in new[] { "LoadRes.LoadSync", "LoadRes.Load", "AssetLoader.Load", "App.Asset.Load", "App.Asset.LoadAsync" })
        {
            Assert.Equal("Untagged", Engine.Find(name).tag);
        }
        Assert.Equal("p1", Engine.Find("App.Asset.LoadAsync test12/b").tag);
        for (int i = 0; i < 5; i++)
        {
            // Five loads of one bundle at once; each reads its own loader.
            var p = "p" + (i % 4 + 1);
            Assert.Equal(p, Engine.Find("_AssetSystemLoad s://AB/Windows/test12.ab/" + p + " " + i).tag);
        }
        Assert.Empty(Harness.Errors);
    }

    [Fact]
    public void SyncBundleAssetsAndMissingFiles()
    {
        Harness.Launch("TestAssetSystem");
        Assert.Equal("p3", App.Asset.Load("s://AB/Windows/test12.ab", "p3").name);
        var missing = App.Asset.LoadAsync("s://Test/none.txt");
        // One frame is enough for the asynchronous load of a missing file to finish, with its
        // error set rather than an exception.
        Engine.Frame();
        Assert.True(missing.IsDone);
        Assert.NotNull(missing.Error);
    }
}
