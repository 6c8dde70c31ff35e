using System;
using System.Collections;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// Picks the loader for a url: res:// paths go through Resources, everything else through WWW.
    /// </summary>
    public class AssetLoader
    {
        public const string RES_PREFIX = "res://";

        public BaseDownloader Create(string url)
        {
            if (url.StartsWith(RES_PREFIX))
            {
                return new LoadRes(url.Substring(RES_PREFIX.Length));
            }
            return new LoadWWW(url);
        }

        /// <summary>
        /// A blocking load; a url other than res:// gives the asset bundle at that url.
        /// </summary>
        public UnityEngine.Object Load(string url)
        {
            if (url.StartsWith(RES_PREFIX))
            {
                return LoadRes.LoadSync(url.Substring(RES_PREFIX.Length));
            }
            return LoadWWW.LoadSync(url).assetBundle;
        }

        public IEnumerator LoadAsync(string url, Action<BaseDownloader> cb)
        {
            BaseDownloader loader = Create(url);
            yield return loader.Load();
            if (cb != null)
            {
                cb(loader);
            }
        }
    }
}
