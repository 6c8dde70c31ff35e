/*
 * Debug window that collects every Unity log message into one static rich-text string and shows it
 * in a scrollable console. Typed commands are split on spaces and emitted as a "debug_cmd" event,
 * and FPS and memory readouts are shown. Setup adds or removes a handler on
 * Application.logMessageReceivedThreaded; the handler appends colored text under a lock and queues
 * a console refresh on the main thread through Loom. The static active field, set in Init, is how
 * static code reaches the instance: it supplies per-type colors and lets SetFlag write into flag
 * texts, opening the window first when needed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Framework
{
	public class UIDebug : UIWindow
    {
		public static UIDebug active;

        [System.Serializable]
        public class LogTypeConfig
        {
            public LogType logType;
            public Color color;

            public LogTypeConfig(LogType logType, Color color)
            {
                this.logType = logType;
                this.color = color;
            }
        }

        /// <summary>
        /// InitConsole turns these into "#"-prefixed color strings; log types not listed here fall
        /// back to black.
        /// </summary>
        public LogTypeConfig[] logTypeConfigs = new LogTypeConfig[] {
            new LogTypeConfig(LogType.Error, Color.red),
            new LogTypeConfig(LogType.Assert, Color.red),
            new LogTypeConfig(LogType.Warning,Color.yellow),
            new LogTypeConfig(LogType.Log, Color.black),
            new LogTypeConfig(LogType.Exception,Color.red),
        };

        /// <summary>
        /// Shared by all instances and appended to from any thread, only inside the lock on
        /// logTypeColors.
        /// </summary>
        public static string logString = string.Empty;

        static bool setup = false;

        static Application.LogCallback logMessageReceivedThreadedCallback;
        static Application.LogCallback logMessageReceivedThreadedRemoveCallback;

        public static void Setup(bool b = true)
        {
            // Repeated calls with the same value do nothing, so the handler is never added twice.
            if (setup != b)
            {
                setup = b;
                if (b)
                {
                    if(logMessageReceivedThreadedCallback==null)
                    {
                        logMessageReceivedThreadedCallback = new Application.LogCallback(OnLogMessageReceivedThreaded);
                    }
                    Application.logMessageReceivedThreaded += logMessageReceivedThreadedCallback;
                }
                else
                {
                    if (logMessageReceivedThreadedRemoveCallback == null)
                    {
                        logMessageReceivedThreadedRemoveCallback = new Application.LogCallback(OnLogMessageReceivedThreaded);
                    }
                    // A separately created delegate for the same static method compares equal, so
                    // this removes the handler added above.
                    Application.logMessageReceivedThreaded -= logMessageReceivedThreadedRemoveCallback;
                }
            }
        }

        public static string FormatLog(string s, string color="")
        {
            // Example: "hi" with color "red" becomes "<color=red><HH:mm:ss.fff>hi\n</color>" with
            // the current time in place of the pattern.
            s = string.Format("<{0}>{1}\n",System.DateTime.Now.ToString("HH:mm:ss.fff"),  s);
            if (color.Length > 0)
                s = string.Format("<color={0}>{1}</color>", color, s);
            return s;
        }

        public static string Flag0
        {
            set{SetFlag(value,0);}
        }

        public static string Flag1
        {
            set { SetFlag(value, 1); }
        }

        public void ToggleConsole()
        {
            // Refreshes after toggling; UpdateLog does nothing when the console ends up hidden.
            console.gameObject.SetActive(!console.activeSelf);
            UpdateLog();
        }

        public void OnBtnCmd()
        {
            string cmd = inputCmd.text;
            if (cmd.Length > 0)
            {
                print("cmd:" + cmd);
                try
                {
                    // For example "give 5" emits the event with args {"give", "5"}; an exception
                    // that surfaces from EmitEvent is logged rather than propagated.
                    string[] args = cmd.Split(' ');
                    Common.EmitEvent("debug_cmd", args);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("cmd error:" + e.Message);
                    Debug.LogError(e.StackTrace);
                }
            }
        }

        private static Dictionary<LogType, string> logTypeColors = new Dictionary<LogType, string>();

        void InitConsole()
        {
            for (int i = 0; i < logTypeConfigs.Length; ++i)
            {
                LogTypeConfig config = logTypeConfigs[i];
                logTypeColors[config.logType] = "#" + Common.EncodeColor(config.color);
            }
        }

        string GetLogColor(LogType logType)
        {
            if (logTypeColors.ContainsKey(logType))
                return logTypeColors[logType];
            else
                return "black";
        }

        /// <summary>
        /// This can run on any thread, so the log is appended under a lock and the console is
        /// updated on the main thread. Logs that arrive before any instance exists are colored
        /// black.
        /// </summary>
        static void OnLogMessageReceivedThreaded(string condition, string stackTrace, LogType type)
        {
            string color = active ? active.GetLogColor(type) : "black";

            lock (logTypeColors)
            {
                logString += FormatLog(condition, color);
                if (type == LogType.Error || type == LogType.Exception)
                {
                    string[] sa = stackTrace.Split('\n');
                    if (sa.Length > 5)
                    {
                        List<string> list = new List<string>(sa);
                        list.RemoveRange(5, list.Count - 5);
                        sa = list.ToArray();
                    }

                    string stacks = string.Join("\n", sa);

                    logString += FormatLog(stacks, color);
                }
            }

            if (active)
                Loom.QueueOnMainThread(delegate() { if (active) active.UpdateLog(); });
        }

        void UpdateLog()
        {
            if (console.activeSelf)
            {
                // Skips the layout work when nothing new has been logged since the last refresh.
                if (textLog.text != logString)
                {
                    textLog.text = logString;

                    // Content height is set to the text's preferred height so the scroll area
                    // covers the whole log before MoveToMax is called.
                    Vector2 size = content.GetSize();
                    size.y = textLog.preferredHeight;
                    content.SetSize(size);

                    scrollRect.MoveToMax();
                }

            }
        }

        public static void ShowDebug(bool b)
        {
            if (b)
            {
                // The Debug-level container is fetched once and kept across scene loads.
                if (!container)
                {
                    container = App.UI.GetContainer(UIShowLevel.Debug);
                    DontDestroyOnLoad(container.gameObject);
                }
                App.UI.Show("UIDebug", container.gameObject);
            }
            else
            {
                App.UI.Hide("UIDebug");
            }            
        }

        static UIContainer container;

		public static void SetFlag(string flag, int index=0) {
			// Opens the window when no instance is active; the second check covers the case where
			// showing did not produce an active instance.
			if (!active)
				ShowDebug(true);

			if (active) {
                // index must be within textFlags; Flag0 and Flag1 use slots 0 and 1.
                Text text = active.textFlags[index];
                text.gameObject.SetActive(true);
                text.text = flag;
			}
		}

        public Text textLog;
        public ScrollRect scrollRect;

        public GameObject console;
        public InputField inputCmd;
        public RectTransform content;
        public Text[] textFlags;

        public bool showStat;
        public GameObject stat;
        public Text textFps;
        public Text textMem;
        private float updateInterval = 0.5F;

        private double lastInterval;
        private int frames = 0;
        private float fps;
        string fpsFormat;
        string memFormat;

        public void ShowStat(bool b = true) {
            if (showStat != b)
            {
                showStat = b;

                // Only the two text objects are toggled, not the stat object.
                textFps.gameObject.SetActive(b);
                textMem.gameObject.SetActive(b);
            }
        }

        void InitStat()
        {
            // The text set on each field is kept as the format string with {0} filled in later,
            // and the field is cleared until the first update.
            fpsFormat = textFps.text;
            textFps.text = string.Empty;

            memFormat = textMem.text;
            textMem.text = string.Empty;

            lastInterval = Time.realtimeSinceStartup;
            frames = 0;
        }

        void UpdateStat()
        {
            ++frames;
            float timeNow = Time.realtimeSinceStartup;
            if (timeNow > lastInterval + updateInterval)
            {
                // FPS is frames divided by elapsed real time, recomputed once more than 0.5 s has
                // passed; e.g. 31 frames over 0.52 s gives about 59.6.
                fps = (float)(frames / (timeNow - lastInterval));
                frames = 0;
                lastInterval = timeNow;
            }

            // The texts are rewritten every frame while shown, but fps only changes at each
            // interval.
            if (showStat)
            {
                textFps.text = string.Format(fpsFormat, fps.ToString("f2"));
                textMem.text = string.Format(memFormat, Common.ConvertByteNum(Common.MemUsed));
            }
        }

        protected override void Init()
        {
            base.Init();
            // A later instance replaces an earlier one as the target for log colors, refreshes and
            // flags.
            active = this;

            InitConsole();
            InitStat();
        }

        public override void OnShow()
        {
            UpdateLog();
        }

        protected override void UpdateLogic()
        {
            base.UpdateLogic();

            UpdateStat();
        }

	}
}
