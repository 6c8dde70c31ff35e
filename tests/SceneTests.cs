/*
 * Launches the UI test scene and checks scene changes and camera sizes. The synchronous change is
 * followed through the loading screen's progress bar until that screen is gone, and the
 * asynchronous one runs as a coroutine on App. The camera theory sets a screen size, then adds a
 * CameraResolutionPolicy for each policy and reads the camera's orthographic size.
 */
using System.Collections;
using System.Linq;
using Framework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>F9: scene changes through the loading screen; F10: the camera size per resolution policy.</summary>
public class SceneTests
{
    static IEnumerator ChangeAsync(string name, System.Action done)
    {
        yield return App.ChangeSceneAsync(name);
        done();
    }

    [Fact]
    public void SceneChangesGoThroughTheLoadingScreenToTheTarget()
    {
        Harness.Launch("UITestFramework");
        App.ChangeScene("test", true);
        Engine.Frame();
        // The bar is taken one frame after the request, while the loading screen exists; after 0.5
        // s it must be full, the loading screen gone, the target present and App kept.
        var bar = Engine.Find("loading/progress").GetComponent<Image>();
        Engine.Wait(0.5f);
        Assert.Equal(1f, bar.fillAmount);
        Assert.Null(Engine.Find("loading"));
        Assert.NotNull(Engine.Find("test"));
        Assert.NotNull(Engine.Find("App"));

        // A fresh launch gives the asynchronous path a clean process.
        Harness.Launch("UITestFramework");
        bool done = false;
        // ChangeAsync yields until the change ends, then sets done.
        App.Instance.StartCoroutine(ChangeAsync("test", () => done = true));
        Engine.Wait(0.5f);
        Assert.True(done);
        Assert.Null(Engine.Find("loading"));
        Assert.NotNull(Engine.Find("test"));
        Assert.Empty(Harness.Errors);
    }

    [Theory]
    [InlineData(960, 720, 4.8f, 3.6f, 4.8f, 3.6f)]
    [InlineData(2560, 1080, 3.6f, 2.7f, 2.7f, 3.6f)]
    public void CameraSizeFollowsThePolicyOnSmallerAndLargerScreens(int width, int height, float showAll, float noBorder, float fixedWidth, float fixedHeight)
    {
        Harness.Launch("UITestFramework");
        EngineConfig.ScreenWidth = width;
        EngineConfig.ScreenHeight = height;
        try
        {
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            // Select is lazy; ToArray below runs it, so each policy is set and its component added
            // in turn, and the size read is the one the newly added component produced. At
            // 960x720, for example, ShowAll and FixedWidth give 4.8, and NoBorder and FixedHeight
            // give 3.6.
            var sizes = new[] { ResolutionPolicy.ShowAll, ResolutionPolicy.NoBorder, ResolutionPolicy.FixedWidth, ResolutionPolicy.FixedHeight }.Select(p =>
            {
                App.Instance.resolutionPolicy = p;
                new GameObject("policy").AddComponent<CameraResolutionPolicy>();
                return camera.orthographicSize;
            });
            Assert.Equal(new[] { showAll, noBorder, fixedWidth, fixedHeight }, sizes.ToArray());
        }
        finally
        {
            // Restores 1280x720 so that later tests in this process see the usual screen size.
            EngineConfig.ScreenWidth = 1280;
            EngineConfig.ScreenHeight = 720;
        }
    }
}
