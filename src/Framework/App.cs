/*
 * Boots a single persistent App object from the "App" prefab in Resources and drives start-up in
 * two phases. DoInit registers every SystemBase found on the prefab and its children, then DoStart
 * prepares them one by one as a coroutine before marking the app started. Scene changes go through
 * a pending-name guard, and can route through the "loading" scene, which is handed the real target
 * first. Static accessors look up and cache each system component on the App object, and
 * "app_init", "app_start", "app_update" and "app_fixedUpdate" are broadcast through Common at the
 * matching points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Framework;
using DG.Tweening;

namespace Framework
{
	public class App : BaseScript
	{
		/// <summary>
		/// The live component, assigned by Launch only after the prefab has been instantiated.
		/// </summary>
		static App instance;
		/// <summary>
		/// Set before the prefab is instantiated, so a read of Instance during the prefab's own
		/// Awake does not launch a second copy. Such a read returns null, because instance is not
		/// yet assigned.
		/// </summary>
		static bool launched;

		public string updateSceneName;
		public string startSceneName;

		[Header("Publish")]
        public string companyName = "examplestudio";
        public string appleDeveloperTeamID = "YOUR_APPLE_TEAM_ID";
        public string cameraUsageDescription = "use camera";
        public string keyaliasPass = "YOUR_KEYALIAS_PASSWORD";
        public string keystorePass = "YOUR_KEYSTORE_PASSWORD";
        public string scriptingDefineSymbols = string.Empty;
        public string iosAppId = "YOUR_IOS_APP_ID";

		[Header("App")]
        public Vector2 designSize = new Vector2(1280f, 720f);
        public ResolutionPolicy resolutionPolicy = ResolutionPolicy.ShowAll;
        public SystemLanguage[] supportedLanguages = new[] { SystemLanguage.English, SystemLanguage.ChineseSimplified };
        protected List<SystemBase> systems = new List<SystemBase>();
        protected bool started = false;
        protected string curSceneName = null;
        protected string changeSceneName = null;

        [Header("Develop")]
        public bool testOpenScene = false;

        /// <summary>
        /// Reading this is enough to boot the app: the first access calls Launch.
        /// </summary>
        public static App Instance
        {
            get
            {
                if (!launched)
                {
                    Launch();
                }

                return instance;
            }
        }

        public static bool Started
        {
            get
            {
                // Unity's implicit bool test on the component is false if the App object was
                // destroyed.
                return Instance && Instance.started;
            }
        }

        /// <summary>
        /// Creates the App only once. A second call logs a warning and returns the existing
        /// instance. DontDestroyOnLoad keeps the object, and its systems, alive across every scene
        /// change below.
        /// </summary>
        public static App Launch()
        {
            if (instance == null)
            {
                launched = true;
                print("app launching.");

                var res = Resources.Load("App") as GameObject;
                var go = GameObject.Instantiate(res);
                go.name = "App";
                DontDestroyOnLoad(go);

                instance = go.GetComponent<App>();
                instance.DoLaunch();
            }
            else
            {
                Debug.LogWarning("app launched.");
            }

            return instance;
        }

        /// <summary>
        /// Polls once per frame, at end of frame, until DoStart has finished preparing all systems.
        /// </summary>
        public static IEnumerator WaitStart()
        {
            while (!Started)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// DoInit runs synchronously inside Launch. DoStart then continues over later frames, so
        /// Launch returns before the systems are prepared.
        /// </summary>
        void DoLaunch()
        {
            DoInit();
            StartCoroutine(DoStart());
        }

        protected virtual void DoInit()
        {
            Common.Init();

            InitSystems();

            // When an update scene is configured, it is entered right away, before systems are
            // prepared. Starting the start scene is then left to that scene's own call to
            // StartScene, because DoStart skips it in this case. testOpenScene suppresses both
            // scene switches, so the scene already open in the editor stays.
            if (!testOpenScene && updateSceneName.Length > 0)
            {
                ChangeScene(updateSceneName, false);
            }

            print("app inited.");
            Common.EmitEvent("app_init");
        }

        protected virtual IEnumerator DoStart()
        {
            // Not marked started until every system's Prepare has finished. AddSystem relies on
            // this flag to decide whether to prepare a new system itself.
            yield return PrepareSystems();

            started = true;

            if (!testOpenScene && updateSceneName.Length == 0)
            {
                StartScene();
            }

            print("app started.");
            Common.EmitEvent("app_start");
        }

        public static void StartScene()
        {
            if (!Instance.testOpenScene && Instance.startSceneName.Length > 0)
            {
                ChangeScene(Instance.startSceneName, false);
            }
        }

        /// <summary>
        /// With loading true, the target name is stored on LoadingScene and the "loading" scene is
        /// opened instead. Opening the real target is then up to that scene.
        /// </summary>
        public static void ChangeScene(string name, bool loading = true)
        {
            if (loading)
            {
                LoadingScene.SetLoadingParam(name);
                Instance.TryChangeScene("loading");
            }
            else
            {
                Instance.TryChangeScene(name);
            }
        }

        /// <summary>
        /// Same routing as ChangeScene. With loading on, it also waits for LoadingScene to report
        /// that its own load has finished.
        /// </summary>
        public static IEnumerator ChangeSceneAsync(string name, bool loading = true)
        {
            if (loading)
            {
                LoadingScene.SetLoadingParam(name);
                yield return Instance.TryChangeSceneAsync("loading");

                yield return LoadingScene.WaitLoading();
            }
            else
            {
                yield return Instance.TryChangeSceneAsync(name);
            }
        }

        protected void TryChangeScene(string name)
        {
            // A request is skipped with a log if it names the scene already pending or the current
            // one. This keeps repeated calls within one change from loading the same scene twice.
            if (name != changeSceneName && name != curSceneName)
            {
                changeSceneName = name;
                _ChangeScene(name);
            }
            else
            {
                log("the scene [{0}] has been changed before.", name);
            }
        }

        protected IEnumerator TryChangeSceneAsync(string name)
        {
            if (name != changeSceneName && name != curSceneName)
            {
                changeSceneName = name;
                yield return _ChangeSceneAsync(name);
            }
            else
            {
                log("the scene [{0}] has been changed before.", name);
            }
        }

        protected virtual void _ChangeScene(string name)
        {
            SceneManager.LoadScene(name);
            // The pending name is cleared straight after the synchronous call. It therefore only
            // blocks duplicates made during the call, whereas the async variant keeps it set until
            // the load completes.
            changeSceneName = null;
        }

        protected virtual IEnumerator _ChangeSceneAsync(string name)
        {
            yield return SceneManager.LoadSceneAsync(name);
            changeSceneName = null;
        }

        protected override void Remove()
        {
            base.Remove();
        }

        protected override void UpdateLogic()
        {
            base.UpdateLogic();

            Common.EmitEvent("app_update");
        }

        protected override void FixedUpdateLogic()
        {
            base.FixedUpdateLogic();

            Common.EmitEvent("app_fixedUpdate");
        }

        public T AddSystem<T>(string name = "") where T : SystemBase
        {
            var s = gameObject.AddComponent<T>();
            AddSystem(s, name);

            return s;
        }

        /// <summary>
        /// An empty name defaults to the short type name, for example "SoundSystem". Names are not
        /// checked for uniqueness, and GetSystem returns the first match. A system added after
        /// start is prepared at once in its own coroutine. Before start, it is picked up by
        /// PrepareSystems.
        /// </summary>
        public void AddSystem(SystemBase s, string name = "")
        {
            if (name.Length == 0)
            {
                name = s.GetType().ToShortString();
            }

            s.Name = name;
            systems.Add(s);

            if (started)
            {
                StartCoroutine(s.Prepare());
            }
        }

        /// <summary>
        /// Unprepare is only called if Prepare had completed. Unity's Destroy takes effect at the
        /// end of the frame, not immediately.
        /// </summary>
        public void RemoveSystem(SystemBase s)
        {
            if (s.Prepared)
            {
                s.Unprepare();
            }

            systems.Remove(s);
            Destroy(s);
        }

        public SystemBase GetSystem(string name)
        {
            var count = systems.Count;

            for (var i = 0; i < count; i++)
            {
                var cur = systems[i];
                if (cur.Name == name)
                {
                    return cur;
                }
            }

            return null;
        }

        protected virtual void InitSystems()
        {
            // Finds systems on the App object and its children, in hierarchy order. This order is
            // the order PrepareSystems prepares them in.
            var list = GetComponentsInChildren<SystemBase>();

            for (var i = 0; i < list.Length; i++)
            {
                AddSystem(list[i]);
            }
        }

        protected virtual IEnumerator PrepareSystems()
        {
            // systems.Count is read on every pass, so a system added during preparation is still
            // prepared in this loop. Each Prepare is timed and logged.
            for (var i = 0; i < systems.Count; i++)
            {
                var cur = systems[i];
                Common.WatchStart();

                yield return cur.Prepare();

                var elapse = Common.WatchStop();
                print(string.Format("{0} prepare ok in {1} ms.", cur.GetType().ToShortString(), elapse));
            }
        }

        /// <summary>
        /// Cached on first use. Unity's null comparison is also true for a destroyed component, so
        /// the lookup runs again after one is destroyed. It returns null if the prefab has no such
        /// component. The other accessors below follow the same pattern.
        /// </summary>
        static AssetSystem assetSystem = null;
        public static AssetSystem Asset
        {
            get
            {
                if (assetSystem == null)
                {
                    assetSystem = Instance.GetComponent<AssetSystem>();
                }

                return assetSystem;
            }
        }

        static ConfigSystem configSystem = null;
        public static ConfigSystem Config
        {
            get
            {
                if (configSystem == null)
                {
                    configSystem = Instance.GetComponent<ConfigSystem>();
                }

                return configSystem;
            }
        }

        static NetSystem netSystem = null;
        public static NetSystem Net
        {
            get
            {
                if (netSystem == null)
                {
                    netSystem = Instance.GetComponent<NetSystem>();
                }

                return netSystem;
            }
        }

        static SDKSystem sdkSystem = null;
        public static SDKSystem SDK
        {
            get
            {
                if (sdkSystem == null)
                {
                    sdkSystem = Instance.GetComponent<SDKSystem>();
                }

                return sdkSystem;
            }
        }

        static SoundSystem soundSystem = null;
        public static SoundSystem Sound
        {
            get
            {
                if (soundSystem == null)
                {
                    soundSystem = Instance.GetComponent<SoundSystem>();
                }

                return soundSystem;
            }
        }

        static UISystem uiSystem = null;
        public static UISystem UI
        {
            get
            {
                if (uiSystem == null)
                {
                    uiSystem = Instance.GetComponent<UISystem>();
                }

                return uiSystem;
            }
        }

        static DataSystem dataSystem = null;
        public static DataSystem Data
        {
            get
            {
                if (dataSystem == null)
                {
                    dataSystem = Instance.GetComponent<DataSystem>();
                }

                return dataSystem;
            }
        }
	}
}
