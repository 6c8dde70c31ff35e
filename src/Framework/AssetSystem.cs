using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// Loads assets by url for the other systems. With a name, url is an asset bundle and name the
    /// asset inside it; a bundle is loaded once and shared by every load that needs it.
    /// </summary>
    public class AssetSystem : SystemBase
    {
        AssetLoader loader = new AssetLoader();
        Dictionary<string, LoadWWW> bundles = new Dictionary<string, LoadWWW>();

        /// <summary>
        /// Result of the async load whose yield ended last; read it right after the yield.
        /// </summary>
        public BaseDownloader LoadedLoader { get; private set; }

        public UnityEngine.Object LoadedObject
        {
            get { return LoadedLoader != null ? LoadedLoader.LoadedObject : null; }
        }

        public UnityEngine.Object Load(string url, string name = null)
        {
            if (name == null)
            {
                return loader.Load(url);
            }
            LoadWWW b = GetBundle(url);
            if (!b.IsDone)
            {
                IEnumerator e = b.Load();
                while (e.MoveNext())
                {
                }
            }
            return b.Bundle != null ? b.Bundle.LoadAsset(name) : null;
        }

        public BaseDownloader LoadAsync(string url, string name = null)
        {
            BaseDownloader d = name == null ? loader.Create(url) : new BaseDownloader(url + "/" + name);
            d.Waited = (l) => LoadedLoader = l;
            StartCoroutine(name == null ? d.Load() : LoadFromBundle(d, url, name));
            return d;
        }

        LoadWWW GetBundle(string url)
        {
            LoadWWW b;
            if (!bundles.TryGetValue(url, out b))
            {
                b = new LoadWWW(url);
                bundles[url] = b;
            }
            return b;
        }

        IEnumerator LoadFromBundle(BaseDownloader d, string url, string name)
        {
            bool first = !bundles.ContainsKey(url);
            LoadWWW b = GetBundle(url);
            if (first)
            {
                yield return b.Load();
            }
            else
            {
                yield return b;
            }
            if (b.Bundle == null)
            {
                d.Done(null);
                yield break;
            }
            AssetBundleRequest req = b.Bundle.LoadAssetAsync(name);
            yield return req;
            d.Done(req.asset);
        }
    }
}
