// The host-facing part of the engine stand-in (not a Unity API, used only by host/ and the tests):
// create the first object, find objects by path, drive input, send application pause and quit,
// and print the screen as text (the renderer's stand-in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>Points the paths at a checkout: Assets under repo, saved data under persistent.</summary>
        public static void Setup(string repo, string persistent)
        {
            EngineConfig.DataPath = Path.GetFullPath(Path.Combine(repo, "Assets"));
            EngineConfig.PersistentPath = Path.GetFullPath(persistent);
            EngineConfig.TempPath = Path.Combine(EngineConfig.PersistentPath, "temp");
        }

        /// <summary>Instantiates the view NAME (or Test/NAME), else a new object carrying the component NAME.</summary>
        public static GameObject Create(string name)
        {
            var view = Resources.Load(name) as GameObject ?? Resources.Load("Test/" + name) as GameObject;
            GameObject go;
            if (view)
            {
                go = Object.Instantiate(view);
                go.name = view.name;
            }
            else
            {
                go = new GameObject(name);
                go.AddComponent(Views.FindType(name));
            }
            return go;
        }

        public static string PathOf(GameObject go)
        {
            var names = new List<string>();
            for (var t = go.transform; t != null; t = t.parent)
            {
                // A sibling with k earlier siblings of its name (list rows) is "name#k".
                var k = t.parent == null ? 0 : t.parent.__children.TakeWhile(c => c != t).Count(c => c.name == t.name);
                names.Insert(0, k == 0 ? t.name : t.name + "#" + k);
            }
            return string.Join("/", names);
        }

        /// <summary>An object by its full path, else the front-most active object whose path ends with it.</summary>
        public static GameObject Find(string path)
        {
            foreach (var r in roots.ToArray())
            {
                if (r.name == path)
                {
                    return r;
                }
                if (path.StartsWith(r.name + "/"))
                {
                    var t = r.transform.Find(path.Substring(r.name.Length + 1));
                    if (t != null)
                    {
                        return t.gameObject;
                    }
                }
            }
            return AllObjects().Select((go, i) => new { go, i })
                .Where(x => x.go.activeInHierarchy && ("/" + PathOf(x.go)).EndsWith("/" + path))
                .OrderBy(x => Order(x.go)).ThenBy(x => x.i).Select(x => x.go).LastOrDefault();
        }

        static int Order(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (c != null && (c.overrideSorting || t.parent == null))
                {
                    return c.sortingOrder;
                }
            }
            return int.MinValue;
        }

        static GameObject Target(string path)
        {
            var go = Find(path);
            if (go == null || !go.activeInHierarchy)
            {
                throw new ArgumentException("no active object at " + path);
            }
            return go;
        }

        static EventSystem Events
        {
            get
            {
                if (!EventSystem.current)
                {
                    new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return EventSystem.current;
            }
        }

        public static void Click(string path)
        {
            Events.Click(Target(path));
            Frame();
        }

        public static void Drag(string path, float dx, float dy)
        {
            Events.Drag(Target(path), dx, dy, 5, Frame);
            Frame();
        }

        /// <summary>Types into an InputField and ends the edit, as a user leaving the field does.</summary>
        public static void Type(string path, string text)
        {
            var input = Target(path).GetComponent<InputField>();
            input.text = text;
            input.onEndEdit.Invoke(text);
            Frame();
        }

        public static void Pick(string path, int index)
        {
            Target(path).GetComponent<Dropdown>().value = index;
            Frame();
        }

        public static void Key(string name)
        {
            Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), name, true));
            Frame();
        }

        public static void Pause(bool paused)
        {
            SendToAll("OnApplicationPause", paused);
            Frame();
        }

        /// <summary>OnApplicationQuit to every live behaviour, then the world ends as on exit.</summary>
        public static void Quit()
        {
            SendToAll("OnApplicationQuit");
            foreach (var r in roots.ToArray())
            {
                DestroyNow(r);
            }
        }

        // ---- the screen print ----

        /// <summary>Each canvas root in drawing order, its active windows, and their visible texts, buttons and fields; then the sounds playing (the speaker's stand-in).</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (var root in roots.Where(r => r.activeInHierarchy && r.GetComponent<Canvas>() != null).OrderBy(r => r.GetComponent<Canvas>().sortingOrder).ToArray())
            {
                sb.AppendLine("[" + root.name + "]");
                foreach (var w in root.transform.__children.Where(c => c.gameObject.activeInHierarchy).OrderBy(c => Order(c.gameObject)).ToArray())
                {
                    sb.AppendLine("  " + w.name);
                    Print(w, w, "    ", sb);
                }
            }
            foreach (var s in Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying))
            {
                sb.AppendLine("(sound) " + s.name + ": " + s.clip.name);
            }
            if (admob.Admob.Instance().bannerShowing)
            {
                sb.AppendLine("(ad) banner");
            }
            return sb.ToString();
        }

        static string Plain(string s)
        {
            return Regex.Replace(s ?? "", "<[^>]*>", "").Replace("\n", " / ");
        }

        static bool Clickable(GameObject go)
        {
            return go.__components.Any(c => (c is IPointerClickHandler || c is IPointerDownHandler) && !(c is ScrollRect) && (!(c is Behaviour b) || b.enabled));
        }

        static string Label(Transform t)
        {
            var text = t.GetComponentsInChildren<Text>().FirstOrDefault(x => x.text.Length > 0 && Visible(x));
            return text != null ? " " + Plain(text.text) : "";
        }

        static bool Visible(Text t)
        {
            var r = t.GetComponent<CanvasRenderer>();
            return t.enabled && (r == null || r.alpha > 0f);
        }

        static void Print(Transform t, Transform window, string indent, StringBuilder sb)
        {
            foreach (var c in t.__children.ToArray())
            {
                var go = c.gameObject;
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                var rel = PathOf(go).Substring(PathOf(window.gameObject).Length + 1);
                var input = go.GetComponent<InputField>();
                var drop = go.GetComponent<Dropdown>();
                var toggle = go.GetComponent<Toggle>();
                var text = go.GetComponent<Text>();
                if (input != null)
                {
                    sb.AppendLine(indent + rel + ": [" + input.text + "]");
                    continue;
                }
                if (drop != null)
                {
                    sb.AppendLine(indent + rel + ": <" + (drop.value < drop.options.Count ? drop.options[drop.value].text : "") + "> of " + string.Join("|", drop.options.Select(o => o.text)));
                    continue;
                }
                if (toggle != null)
                {
                    sb.AppendLine(indent + (toggle.isOn ? "<x> " : "< > ") + rel + Label(c));
                    continue;
                }
                if (Clickable(go))
                {
                    var sel = go.GetComponent<Selectable>();
                    sb.AppendLine(indent + "[" + rel + "]" + Label(c) + (sel != null && !sel.interactable ? " (off)" : ""));
                    PrintButtons(c, window, indent, sb);
                    continue;
                }
                if (text != null && text.text.Length > 0 && Visible(text))
                {
                    sb.AppendLine(indent + rel + ": " + Plain(text.text));
                }
                Print(c, window, indent, sb);
            }
        }

        static void PrintButtons(Transform t, Transform window, string indent, StringBuilder sb)
        {
            foreach (var c in t.__children)
            {
                if (c.gameObject.activeInHierarchy && Clickable(c.gameObject))
                {
                    var rel = PathOf(c.gameObject).Substring(PathOf(window.gameObject).Length + 1);
                    sb.AppendLine(indent + "[" + rel + "]" + Label(c));
                }
                else if (c.gameObject.activeInHierarchy)
                {
                    PrintButtons(c, window, indent, sb);
                }
            }
        }
    }
}
