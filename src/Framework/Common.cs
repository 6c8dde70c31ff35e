/*
 * Static hub shared across the game: it wraps one private EventEmitter for global events, a shared
 * Stopwatch for timing, color and byte-string conversions, Unity profiler memory readings,
 * localized strings, cross-platform input, random helpers and a GameObjectPool. Init must run
 * before the localized text is used, because InitLocalize reads App.Instance's supported languages
 * and the saved record. Language changes flow from the AppLanguage setter through ChangeLanguage,
 * which saves the choice and emits eventChangeLanguage on the shared emitter. Listeners registered
 * with OnEvent can then refresh any text fetched through String.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;

namespace Framework
{
    public static class Common
    {
        /// <summary>
        /// Event name raised by ChangeLanguage; listeners receive the new SystemLanguage as the
        /// first argument.
        /// </summary>
        public const string eventChangeLanguage = "common.change.lang";
        public const string ASSETBUNDLE_EXT = ".ab";

        /// <summary>
        /// Single emitter behind OnEvent, OffEvent, EmitEvent and IsEventOn, so every caller of
        /// these shares one set of listeners.
        /// </summary>
        private static EventEmitter events = new EventEmitter();

        /// <summary>
        /// WatchStart, WatchStop and WatchPeek all act on this one instance, so only one timing run
        /// can be in progress at a time.
        /// </summary>
        public static Stopwatch stopWatch = new Stopwatch();
        /// <summary>
        /// Unit suffixes for ConvertByteNum, one per division by 1024.
        /// </summary>
        private static string[] byteNumUnitArray = new string[]{"b", "k", "m", "g"};

        /// <summary>
        /// 平台名,用于加载相应资源
        /// </summary>
        public static string platformName = "Android";

        public delegate void OnVisitField(string[] arr); 

        /// <summary>
        /// InitLocalize reads App.Instance.supportedLanguages, so App.Instance must be set before
        /// Init is called.
        /// </summary>
        public static void Init()
        {
            Loom.Initialize();

            FileUtility.Init();
            InitLocalize();

        }

        public static void Update(object[] args)
        {

        }

        public static void OnEvent(string name, EventDelegate cb)
        {
            events.OnEvent(name, cb);
        }

        public static void OffEvent(string name, EventDelegate cb)
        {
            events.OffEvent(name, cb);
        }

        public static void EmitEvent(string name, params object[] param)
        {
            events.EmitEvent(name, param);
        }

        public static bool IsEventOn(string name)
        {
            return events.IsOnEvent(name);
        }

        public static void WatchStart()
        {
            stopWatch.Start();
        }

        /// <summary>
        /// Returns milliseconds since WatchStart and resets the watch, so the next WatchStart
        /// counts from zero.
        /// </summary>
        public static double WatchStop()
        {
            stopWatch.Stop();
            TimeSpan ts = stopWatch.Elapsed;
            stopWatch.Reset();
            return ts.TotalMilliseconds;
        }

        /// <summary>
        /// Works as a lap timer: WatchStop resets the watch, so each call returns the time since
        /// the last WatchStart or WatchPeek, and the watch keeps running afterwards.
        /// </summary>
        public static double WatchPeek()
        {
            double d = WatchStop();
            stopWatch.Start();
            return d;
        }

        /// <summary>
        /// Yields an RGB hex string without alpha. Example: Color(1,0,0,1) packs to 0xFF0000FF,
        /// which is negative as an int; the shift sign-extends it to 0xFFFF0000, and the mask trims
        /// it to 0xFF0000, giving "FF0000".
        /// </summary>
        public static string EncodeColor(Color c)
        {
            return DecimalToHex(0xFFFFFF & (ColorToInt(c) >> 8));
        }

        /// <summary>
        /// Packs RGBA one byte each, red in the top byte and alpha in the lowest; each channel is
        /// scaled from 0..1 to 0..255 and rounded.
        /// </summary>
        public static int ColorToInt(Color c)
        {
            int color = 0;
            color |= Mathf.RoundToInt(c.r * 255f) << 24;
            color |= Mathf.RoundToInt(c.g * 255f) << 16;
            color |= Mathf.RoundToInt(c.b * 255f) << 8;
            color |= Mathf.RoundToInt(c.a * 255f);
            return color;
        }

        public static string DecimalToHex(int num)
        {
            // Keeps the low 24 bits, and X6 pads with zeros to six uppercase digits, so 255
            // becomes "0000FF".
            num &= 0xFFFFFF;
            return num.ToString("X6");
        }

        public static readonly Vector2 vector2Center = new Vector2(.5f, .5f);

        public static byte[] String2Bytes(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }

        public static string Bytes2String(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }

        public static string Bytes2StringHex(byte[] bytes)
        {
            string s = string.Empty;
            for(int i=0; i<bytes.Length; ++i)
            {
                s += bytes[i].ToString("x").ToLower();
            }
            return s;
        }

        /// <summary>
        /// Divides by 1024 while the value is strictly above 1024, counting the steps to pick the
        /// suffix. Example: 1536 becomes 1.5 after one step and prints "1.500k"; 1024 itself stays
        /// "1024.000b".
        /// </summary>
        public static string ConvertByteNum(long byteNum, string format = "f3")
        {
            int n = 0;
            double num = byteNum;
            for(;num > 1024 && n < byteNumUnitArray.Length; num /= 1024, ++n)
            {}
            return num.ToString(format) + byteNumUnitArray[n];
        }

        /// <summary>
        /// mono已使用的heap大小
        /// </summary>
        public static long MemMonoUsed
        {
            get
            {
                return UnityEngine.Profiling.Profiler.GetMonoUsedSize();
            }
        }

        /// <summary>
        /// mono使用的heap大小
        /// </summary>
        public static long MemMono
        {
            get
            {
                return UnityEngine.Profiling.Profiler.GetMonoHeapSize();
            }
        }

        /// <summary>
        /// 总内存大小
        /// </summary>
        public static long MemTotal
        {
            get
            {
                return UnityEngine.Profiling.Profiler.GetTotalReservedMemory();
            }
        }

        /// <summary>
        /// 已使用内存大小
        /// </summary>
        public static long MemUsed
        {
            get
            {
                return UnityEngine.Profiling.Profiler.GetTotalAllocatedMemory();
            }
        }

        /// <summary>
        /// 空闲内存大小
        /// </summary>
        public static long MemFree
        {
            get
            {
                return UnityEngine.Profiling.Profiler.GetTotalUnusedReservedMemory();
            }
        }

        #region localize

        /// <summary>
        /// Defaults to English, which stays in effect when App.Instance lists no supported
        /// languages.
        /// </summary>
        private static SystemLanguage appLanguage = SystemLanguage.English;

        /// <summary>
        /// 用于设置语言, 设置会记录下来,下次启动会根据此记录读取语言
        /// </summary>
        /// <value>The language.</value>
        public static SystemLanguage AppLanguage
        {
            get
            {
                return appLanguage;
            }
            set
            {
                // Routes through ChangeLanguage, so setting the property also saves the choice and
                // raises the change event.
                ChangeLanguage(value);
            }
        }

        /// <summary>
        /// 初始化本地语言,优先读取历史设置,没有则按平台取支持的语言,都没有则使用第一个语言
        /// </summary>
        public static void InitLocalize()
        {
            // An empty list leaves appLanguage unchanged. A saved value is used without checking
            // it against this list.
            SystemLanguage[] langs = App.Instance.supportedLanguages;
            if(langs.Length > 0)
            {
                // -1 marks no saved choice; ChangeLanguage stores the enum's int value under the
                // same key.
                int saved = Record.Get("lang", -1);
                if(saved == -1)
                {
                    appLanguage = langs[0];
                    SystemLanguage current = Application.systemLanguage;
                    // Plain Chinese is mapped so that a device set to Chinese matches a
                    // ChineseSimplified entry in the supported list.
                    if(current == SystemLanguage.Chinese) current = SystemLanguage.ChineseSimplified;
                    for(int i=0; i<langs.Length; ++i)
                    {
                        if(current == langs[i])
                        {
                            appLanguage = langs[i];
                            break;
                        }
                    }
                }    
                else
                {
                    // Assigns the field directly, so unlike ChangeLanguage this neither writes
                    // Record nor emits the change event.
                    appLanguage = (SystemLanguage)saved;
                }
            }
        }

        public static string String(string id)
        {
            // Looks up row id of the "lang" config table. The column key is the numeric value of
            // the current SystemLanguage written as a string.
            JsonObject json = App.Config.GetJson("lang", id);
            if( json == null) return "Missing String";
            // The config text stores line breaks as a backslash followed by n; they are turned
            // into real newlines.
            return json[((int)appLanguage).ToString()].ToString().Replace("\\n", "\n");
        }

        public static string String(int id)
        {
            return String(id.ToString());
        }

        public static string StringFormat(string format, params object[] args)
        {
            // Plain string.Format; only the int overload looks the format up in the language
            // table.
            return string.Format(format, args);
        }

        public static string StringFormat(int formatId, params object[] args)
        {
            return string.Format(String(formatId), args);
        }

        public static void ChangeLanguage(SystemLanguage lang)
        {
            // Does nothing when lang is already current, so there is no save and no event.
            if(appLanguage != lang)
            {
                appLanguage = lang;
                Record.Set("lang", (int)lang);
                EmitEvent(eventChangeLanguage, lang);
            }
        }

        #endregion

        public static void CaptureScreenshot(string file)
        {
            // Reads the whole screen from the active render target into an RGB texture without
            // mipmaps.
            Rect rect = new Rect(0, 0, Screen.width,Screen.height);
            Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
            screenShot.ReadPixels(rect, 0, 0);
            screenShot.Apply();
            // persistentPath and file are joined by plain concatenation, so file must carry any
            // needed separator and the extension.
            var path = FileUtility.persistentPath + file;
            File.WriteAllBytes(path, screenShot.EncodeToPNG());
            // The temporary texture is destroyed after encoding, so captures do not leave textures
            // behind.
            UnityEngine.Object.Destroy(screenShot);
        }

        public static float AxisX
        {
            get
            {
                // Reads the virtual Horizontal axis from the standard assets cross-platform input
                // manager rather than UnityEngine.Input.
                return UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Horizontal");
            }
        }

        public static float AxisY
        {
            get
            {
                return UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Vertical");
            }
        }

        public static bool GetButton(string name)
        {
            return UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetButton(name);
        }

        public static bool GetButtonDown(string name)
        {
            return UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetButtonDown(name);
        }

        public static bool GetButtonUp(string name)
        {
            return UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetButtonUp(name);
        }

        public static void SetDebug(bool setup = true)
        {
            UIDebug.Setup(setup);
        }

        /// <summary>
        /// Parses records like "1-2;3-4" into cb(["1","2"]) and then cb(["3","4"]). Empty records,
        /// such as one after a trailing ';', are skipped, and an empty f calls nothing.
        /// </summary>
        public static void VisitField(string f, OnVisitField cb, char sep='-')
        {
            if(f.Length > 0)
            {
                foreach(string record in f.Split(';'))
                {
                    if(record.Length <= 0) continue;
                    cb(record.Split(sep));
                }
            }
        }

        /// <summary>
        /// 产生0-count的随机数
        /// </summary>
        public static int RandomValue(int count, int min = 0)
        {
            // Unity's int Range excludes its max, so the result lies in min..min+count-1; for
            // example, count 3 gives 0, 1 or 2.
            return UnityEngine.Random.Range(min, count + min);
        }

        public static float RandomValue(float count, float min = 0f)
        {
            // The float Range includes both ends, so count + min itself can be returned.
            return UnityEngine.Random.Range(min, count + min);
        }

        /// <summary>
        /// 随机函数, 用来做概率计算
        /// </summary>
        public static bool RandomCheck(int v, int total = 100)
        {
            // Gives a v-out-of-total chance. Range(0,100) yields 0..99, so v 30 passes for 30 of
            // the 100 values; v at or below 0 never passes, and v at or above total always does.
            return UnityEngine.Random.Range(0, total) < v;
        }

        public static bool RandomCheck(float v, float total = 100f)
        {
            return UnityEngine.Random.Range(0f, total) < v;
        }

        #region 概率

        /// <summary>
        /// 产生乱序的序列(num决定了最大的数,need决定了需要的数量)
        /// </summary>
        /// <param name="num">Number.</param>
        /// <param name="need">Need.</param>
        public static int[] RandomIndex(int num, int need = -1, int[] weights = null)
        {
            // -1 means pick all, which gives a full shuffle of 0..num-1.
            if(need == -1) need = num;
            int[] picks = new int[need];
            // nums[0..liveCount) holds the values not yet drawn in the current round; drawn values
            // are swapped behind that range.
            int[] nums = new int[num];
            for(int i=0; i<num; ++i)
            {
                nums[i] = i;
            }
            int total = 0;
            if(weights != null)
            {
                for(int i=0; i<weights.Length; ++i)
                {
                    total += weights[i];
                }
            }
            int liveCount = num;
            for(int i=0; i<need; ++i)
            {
                // Once every value has been drawn, a new round starts with all num values, so a
                // need above num repeats values.
                if(liveCount <= 0)
                {
                    liveCount = num;
                }
                int r = 0;
                // total is summed over the whole weights array only to decide whether weighting is
                // used; RandomWeight sums the live weights itself.
                if(total == 0)
                {
                    r = UnityEngine.Random.Range(0, liveCount);
                }
                else
                {
                    // Weighted over the values still in the live range, each by its own weight.
                    int[] live = new int[liveCount];
                    for(int k=0; k<liveCount; ++k) live[k] = weights[nums[k]];
                    r = RandomWeight(live);
                }
                // Partial Fisher-Yates step: take nums[r], move the last live value into its slot
                // and park the pick just past the live range. Example: num 3, nums [0,1,2] and r 1
                // pick 1, leaving [0,2,1] with two live values.
                picks[i] = nums[r];
                nums[r] = nums[liveCount-1];
                nums[liveCount-1] = picks[i];
                liveCount--;
            }
            return picks;
        }

        /// <summary>
        /// 给定权重数组,随机出概率对应的索引
        /// </summary>
        public static int RandomWeight(int[] weights, int total = -1)
        {
            // One or no weight gives index 0 without drawing.
            if(weights.Length <= 1) return 0;
            if(total == -1)
            {
                total = 0;
                for(int i=0; i<weights.Length; ++i)
                {
                    total += weights[i];
                }
            }
            
            // r falls in [0,total), and each index owns a band as wide as its weight, in order.
            // Example: weights {2,3,5} give r 0-1 to index 0 and 2-4 to index 1, while 5-9 fall
            // through to the last index.
            int r = UnityEngine.Random.Range(0, total);
            int start = 0;
            for(int i=1; i<weights.Length; ++i)
            {
                int w = weights[i-1];
                // A zero weight owns no band, so the loop never chooses its index.
                if(w == 0) continue;
                if(r >= start && r < start + w)
                {
                    return i-1;
                }
                start += w;
            }
            // The loop never checks the last weight; any r past the earlier bands lands here.
            return weights.Length-1;
        }

        #endregion

        #region gameObject pool

        /// <summary>
        /// Shared pool behind PoolRegister, PoolCreate and PoolDestroy.
        /// </summary>
        public static GameObjectPool gameObjectPool = new GameObjectPool();

        public static void PoolRegister(string k, GameObject v)
        {
            // Registers a prefab under k, so PoolCreate(k) instantiates it instead of loading it
            // from prefabDir.
            gameObjectPool.AddPrefab(k, v);
        }


        public static GameObject PoolCreate(string k)
        {
            return  gameObjectPool.New(k);
        }

        public static void PoolDestroy(GameObject go)
        {
            // Parks go under the pool's container for reuse by a later PoolCreate with the same
            // key, which is read from the object's name.
            gameObjectPool.Delete(go);
        }

        #endregion

    }
}
