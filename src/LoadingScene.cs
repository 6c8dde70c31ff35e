/*
 * Loads the scene named through SetLoadingParam in the background, fills a progress bar, and
 * activates the scene once loading reaches Unity's 0.9 hold point. Other code can yield on
 * WaitLoading until then.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class LoadingScene : MonoBehaviour
{
    static bool loaded = false;
    static string nextScene = string.Empty;
    public Image progressbar;
    private AsyncOperation async;

    public static void SetLoadingParam(string name)
    {
        nextScene = name;
        // Clearing the flag makes WaitLoading block until this new scene is activated.
        loaded = false;
    }

    public static IEnumerator WaitLoading()
    {
        while (!loaded)
        {
            yield return null;
        }
    }

    IEnumerator LoadScene()
    {
        progressbar.fillAmount = 0.0f;

        async = SceneManager.LoadSceneAsync(nextScene);
        // With activation held back, progress stops at 0.9, and FixedUpdate treats that as
        // complete.
        async.allowSceneActivation = false;

        yield return async;
    }

    void Start()
    {
        StartCoroutine(LoadScene());

    }

    void FixedUpdate()
    {
        float progress = 0.0f;
        if (async != null)
        {
            progress = async.progress;
            if (progress >= 0.9f)
            {
                progress = 1.0f;
            }
        }

        progressbar.fillAmount = progress;

        if (progress == 1.0f)
        {
            async.allowSceneActivation = true;
            loaded = true;
        }
    }

}
