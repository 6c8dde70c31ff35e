/*
 * Runs asset-loading checks in order: first the low-level loaders, LoadRes, LoadWWW and
 * AssetLoader, both synchronously and asynchronously, then App.Asset. Each loaded object is
 * instantiated under a name that records which path produced it, and text loads are printed
 * instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Framework;

public class TestAssetSystem : MonoBehaviour
{
    /// <summary>
    /// Bundle path shared by the App.Asset loads below; p1 to p4 are asset names requested from it.
    /// </summary>
    const string url = "s://AB/Windows/test12.ab";

    IEnumerator Start()
    {
        // The groups run one after the other; the second starts only after every load yielded in
        // the first has finished.
        yield return _AssetLoader();
        yield return _AssetSystem();
    }

    IEnumerator _AssetLoader()
    {
        // LoadRes
        var obj1 = LoadRes.LoadSync("test/cube") as GameObject;
        var go1 = Instantiate(obj1);
        go1.name = "LoadRes.LoadSync";

        var load1 = new LoadRes("test/cube");
        yield return load1.Load();
        var obj2 = load1.LoadedObject as GameObject;
        var go2 = Instantiate(obj2);
        go2.name = "LoadRes.Load";

        // LoadWWW
        var www = LoadWWW.LoadSync(Application.streamingAssetsPath + "/Test/test.txt");
        print("test:" + www.text);

        // Expects a local server on port 8080; the query string carries the same fields the POST
        // below sends in a form.
        www = LoadWWW.LoadSync("http://localhost:8080/server/get.php?user=dallevio&pwd=123");
        print("get:" + www.text);

        var wwwForm = new WWWForm();
        wwwForm.AddField("user", "dallevio");
        wwwForm.AddField("pwd", "123");
        www = LoadWWW.LoadSync("http://localhost:8080/server/post.php", wwwForm);
        print("post:" + www.text);

        const string testFile = "s://Test/test.txt";
        var load2 = new LoadWWW(testFile);
        yield return load2.Load();
        print("LoadWWW.Load:" + load2.LoadedText);

        // Asset
        var load3 = new AssetLoader();
        var obj3 = load3.Load("res://Test/cube") as GameObject;
        var go3 = Instantiate(obj3);
        go3.name = "AssetLoader.Load";

        // The callback receives the loader; the cast to LoadWWW throws if it is given another
        // loader type.
        yield return load3.LoadAsync(testFile, (loader) =>
        {
            var l = (LoadWWW)loader;
            print("AssetLoader.LoadAsync:" + l.LoadedText);
        });
    }

    IEnumerator _AssetSystem()
    {
        var obj1 = (GameObject)App.Asset.Load("res://Test/cube", null);
        var go1 = Instantiate(obj1);
        go1.name = "App.Asset.Load";

        yield return App.Asset.LoadAsync("res://Test/cube");
       
        // Reads the shared LoadedObject right after the yield, before the concurrent loads below
        // start.
        Instantiate(App.Asset.LoadedObject).name = "App.Asset.LoadAsync";

        // Starts five coroutines without waiting for them; i from 0 to 4 gives names p1, p2, p3,
        // p4 and p1 again, so p1 is requested twice at once.
        _AssetSystemMultiLoad();

        // Also requests p1 while the multi-load coroutines may still be running.
        var p1 = App.Asset.LoadAsync(url, "p1");
        yield return p1;
        var obj = p1.LoadedObject;
        Instantiate(obj).name = "App.Asset.LoadAsync test12/b";
    }

    void _AssetSystemMultiLoad()
    {
        for (int i = 0; i < 5; ++i)
        {
            var name = "p" + ((i % 4) + 1).ToString();
            StartCoroutine(_AssetSystemLoad(url, name, i));
        }
    }

    IEnumerator _AssetSystemLoad(string url, string name, int i)
    {
        var loader = App.Asset.LoadAsync(url, name);
        yield return loader;
        // App.Asset.LoadedObject is shared by the loads running at the same time, so each reads
        // its own loader.
        var obj = loader.LoadedObject;
        Instantiate(obj).name = "_AssetSystemLoad " + url + "/" + name + " " + i;
    }
}
