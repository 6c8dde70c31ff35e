using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Framework
{
	/// <summary>
	/// Caches assets of type T by name. Names requested before Prepared are queued and loaded later
	/// by PreloadPrefabs.
	/// </summary>
	public class AssetBasedSystem<T>: SystemBase where T:UnityEngine.Object
	{
		public string prefabDir = "res://";				// dir of the prefabs
		public string[] prefabInitPreload;
		
		[HideInInspector]
		public UnityEngine.Object asyncObject;
		/// <summary>
		/// Name to asset cache. AddPrefab and the async path overwrite an existing entry.
		/// </summary>
		protected Dictionary<string, T> loadedPrefabs = new Dictionary<string, T>();
		protected List<string> preloadQueueInit = new List<string>();

		// 预缓载
		public void PreloadPrefab(string name)
		{
			// 没有初始化就推送到队列，等待初始化后加载
			if (!Prepared) {
				preloadQueueInit.Add(name);
			} else {
				StartCoroutine(GetPrefabAsync(name));
			}
		}

		/// <summary>
		/// Coroutine form of PreloadPrefab. Before Prepared it only queues the name and finishes at
		/// once.
		/// </summary>
		public IEnumerator PreloadPrefabAsync(string name)
		{
			// 没有初始化就推送到队列，等待初始化后加载
			if (!Prepared) {
				preloadQueueInit.Add(name);
			} else {
				yield return GetPrefabAsync(name);
			}
		}

		// 获取场景url
		// return: [0] url file, [1] url name
        public virtual string[] GetPrefabUrl(string name)
		{
			// Returns two parts: [0] is the file url and [1] is the asset name inside it.
			return FileUtility.AssetPathToUrl(name, prefabDir);
		}

		// 直接加载场景，可能阻塞
		public T LoadPrefab(string name)
		{
			string[] url = GetPrefabUrl(name);
			// A blocking load that bypasses the cache. The result is null if the asset is not a T.
			return App.Asset.Load(url[0], url[1]) as T;
		}

		// 异步加载场景
		// @asyncObject: 取得加载后的结果，结果为加载到的场景
		public virtual IEnumerator LoadPrefabAsync(string name)
		{
			string[] url = GetPrefabUrl(name);
			yield return App.Asset.LoadAsync(url[0], url[1]);
			asyncObject = App.Asset.LoadedObject;
		}

		// 获取场景，缓存没有就直接加载
		// @ret: 缓存的场景
		public T GetPrefab(string name)
		{
			if (loadedPrefabs.ContainsKey(name)) {
				return loadedPrefabs[name];
			} else {
				return LoadPrefab(name);
			}
		}

		// 异步获取场景
		// @asyncObject: 场景缓存了就返回缓存的对象，没有缓存就等待加载后返回
		public IEnumerator GetPrefabAsync(string name)
		{
			// 先置null，异步返回时可判断是否同步存在
			asyncObject = null;

			// Only the cache is read here; on a miss the asset is loaded async and cached.
			T cached = loadedPrefabs.ContainsKey(name) ? loadedPrefabs[name] : null;
			if (cached == null) {
				yield return LoadPrefabAsync(name);

				T asset = asyncObject as T;
				// A missing asset or one that is not a T is not cached.
				if (asset != null) {
					loadedPrefabs[name] = asset;
					// The hook runs only for assets that went through the async load.
					InitPreloadedPrefab(asset);
				}
			} else {
				asyncObject = cached;
			}
		}

		public void AddPrefab(string name, T prefab)
		{
			loadedPrefabs[name] = prefab;
		}

		protected virtual void InitPreloadedPrefab(T prefab)
		{
			// do nothing
		}

		protected IEnumerator PreloadPrefabs()
		{
			// Count is read on every pass, so names queued while loading are still processed
			// before the Clear.
			for (int i = 0; i < preloadQueueInit.Count; ++i) {
				yield return GetPrefabAsync(preloadQueueInit[i]);
			}

			preloadQueueInit.Clear();
		}
	}

}
