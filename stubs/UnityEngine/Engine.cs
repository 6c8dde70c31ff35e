// Stand-in for the Unity engine's player loop (not a Unity API): the headless world of scene
// roots, message methods found by name (most-derived only), activation, deferred destroy,
// coroutines, Invoke timers, scene loads, and a fixed-step frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>Kept by Engine.Reset: a static type holding host settings.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class KeepOnResetAttribute : Attribute
    {
    }

    public static partial class Engine
    {
        public const float FrameTime = 1f / 60f;

        static List<GameObject> roots = new List<GameObject>();
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<Routine> routines = new List<Routine>();
        static List<InvokeEntry> invokes = new List<InvokeEntry>();
        static List<Object> destroyQueue = new List<Object>();
        static List<AsyncOperation> operations = new List<AsyncOperation>();
        static string pendingScene;

        /// <summary>Raised once a frame after coroutines with the scaled and unscaled step.</summary>
        public static event Action<float, float> Ticked;

        internal static void AddRoot(GameObject go)
        {
            if (!go.__asset && !roots.Contains(go))
            {
                roots.Add(go);
            }
            Register(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            roots.Remove(go);
        }

        internal static int RootIndex(GameObject go)
        {
            return roots.IndexOf(go);
        }

        internal static void SetRootIndex(GameObject go, int index)
        {
            if (roots.Remove(go))
            {
                roots.Insert(Mathf.Clamp(index, 0, roots.Count), go);
            }
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            var stack = new Stack<Transform>();
            foreach (var r in roots.ToArray().Reverse())
            {
                stack.Push(r.transform);
            }
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.__children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.__children[i]);
                }
            }
        }

        internal static void SetAsset(GameObject go, bool asset)
        {
            go.__asset = asset;
            if (!asset)
            {
                Register(go);
            }
            foreach (var c in go.transform.__children)
            {
                SetAsset(c.gameObject, asset);
            }
        }

        static void Register(GameObject go)
        {
            if (go.__asset)
            {
                return;
            }
            foreach (var c in go.__components)
            {
                if (c is MonoBehaviour mb && !behaviours.Contains(mb))
                {
                    behaviours.Add(mb);
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type, bool messages)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return go.transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && go.GetComponent(t) == null)
                    {
                        AddComponent(go, t, messages);
                    }
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            go.Attach(c);
            Cloner.FillDefaults(c);
            EngineConfig.Scripts.Add(type.Assembly);
            if (messages && c is MonoBehaviour mb && !go.__asset)
            {
                behaviours.Add(mb);
                if (go.activeInHierarchy)
                {
                    Wake(mb);
                }
            }
            return c;
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.__awoken)
            {
                mb.__awoken = true;
                Send(mb, "Awake");
            }
            if (mb.__enabled && !mb.__enableSent && mb.gameObject.activeInHierarchy && !mb.__destroyed)
            {
                mb.__enableSent = true;
                Send(mb, "OnEnable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool before)
        {
            bool now = go.activeInHierarchy;
            if (now && !before)
            {
                Activate(go.transform);
            }
            else if (before && !now)
            {
                Deactivate(go.transform);
            }
        }

        static void Activate(Transform t)
        {
            var go = t.gameObject;
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (var c in go.__components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.__destroyed && go.activeInHierarchy)
                {
                    Wake(mb);
                }
            }
            foreach (var child in t.__children.ToArray())
            {
                if (child.__parent == t)
                {
                    Activate(child);
                }
            }
        }

        static void Deactivate(Transform t)
        {
            var go = t.gameObject;
            foreach (var c in go.__components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    if (mb.__enableSent)
                    {
                        mb.__enableSent = false;
                        Send(mb, "OnDisable");
                    }
                }
            }
            foreach (var child in t.__children.ToArray())
            {
                if (child.gameObject.__active)
                {
                    Deactivate(child);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb.__awoken && mb.gameObject.activeInHierarchy)
            {
                if (mb.__enabled && !mb.__enableSent)
                {
                    mb.__enableSent = true;
                    Send(mb, "OnEnable");
                }
                else if (!mb.__enabled && mb.__enableSent)
                {
                    mb.__enableSent = false;
                    Send(mb, "OnDisable");
                }
            }
        }

        /// <summary>The message method of that name on the most-derived class that declares one.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name + ":" + args;
            if (!EngineConfig.Methods.TryGetValue(key, out var found))
            {
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
                    if (found != null)
                    {
                        break;
                    }
                }
                EngineConfig.Methods[key] = found;
            }
            return found;
        }

        internal static object Send(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null)
            {
                return null;
            }
            object ret = Call(mb, m, args);
            if (ret is IEnumerator e && name == "Start")
            {
                StartCoroutine(mb, e);
            }
            return ret;
        }

        internal static object Call(object target, MethodBase m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        public static void SendToAll(string message, params object[] args)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (!mb.__destroyed && mb.__enabled && mb.gameObject.activeInHierarchy)
                {
                    Send(mb, message, args);
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj is object && !obj.__destroyed && !destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.__destroyed)
            {
                return;
            }
            destroyQueue.Remove(obj);
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Deactivate(go.transform);
                }
                Kill(go.transform);
                var parent = go.transform.__parent;
                if (parent != null)
                {
                    parent.__children.Remove(go.transform);
                }
                roots.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    End(mb);
                }
                c.__destroyed = true;
                c.gameObject.__components.Remove(c);
            }
            else if (!(obj is Component))
            {
                obj.__destroyed = true;
            }
        }

        /// <summary>A behaviour going away: its coroutines and invokes end, OnDisable if enabled, OnDestroy if awoken.</summary>
        static void End(MonoBehaviour mb)
        {
            StopCoroutines(mb);
            CancelInvoke(mb, null);
            if (mb.__enableSent)
            {
                mb.__enableSent = false;
                Send(mb, "OnDisable");
            }
            if (mb.__awoken)
            {
                Send(mb, "OnDestroy");
            }
            behaviours.Remove(mb);
        }

        static void Kill(Transform t)
        {
            var go = t.gameObject;
            foreach (var c in go.__components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    End(mb);
                }
            }
            foreach (var child in t.__children.ToArray())
            {
                Kill(child);
            }
            foreach (var c in go.__components)
            {
                c.__destroyed = true;
            }
            go.__destroyed = true;
        }

        // ---- coroutines ----

        internal class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object wait;
            public int steppedFrame = -1;
            public Coroutine handle = new Coroutine();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { owner = owner };
            r.stack.Push(routine);
            routines.Add(r);
            Step(r);
            return r.handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var r in routines.ToArray())
            {
                if (r.owner == (object)owner)
                {
                    End(r);
                }
            }
        }

        static void End(Routine r)
        {
            routines.Remove(r);
            r.handle.done = true;
        }

        static void Step(Routine r)
        {
            r.steppedFrame = Time.frameCount;
            while (true)
            {
                if (r.stack.Count == 0 || r.handle.done)
                {
                    End(r);
                    return;
                }
                var top = r.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    End(r);
                    return;
                }
                if (!moved)
                {
                    r.stack.Pop();
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                r.wait = cur;
                return;
            }
        }

        static bool Ready(Routine r)
        {
            switch (r.wait)
            {
                case WaitForEndOfFrame _:
                    return false;
                case AsyncOperation op:
                    return op.isDone;
                case Coroutine c:
                    return c.done;
                case WaitForSeconds w:
                    return Time.time >= w.until;
                default:
                    return r.steppedFrame < Time.frameCount;
            }
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (var r in routines.ToArray())
            {
                if (r.handle.done || !routines.Contains(r))
                {
                    continue;
                }
                if (!r.owner || !r.owner.gameObject.activeInHierarchy)
                {
                    End(r);
                    continue;
                }
                if (endOfFrame ? r.wait is WaitForEndOfFrame : Ready(r))
                {
                    Step(r);
                }
            }
        }

        // ---- Invoke ----

        class InvokeEntry
        {
            public MonoBehaviour target;
            public string name;
            public float due;
            public float repeat;
        }

        internal static void AddInvoke(MonoBehaviour target, string name, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { target = target, name = name, due = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string name)
        {
            invokes.RemoveAll(e => e.target == (object)target && (name == null || e.name == name));
        }

        internal static bool IsInvoking(MonoBehaviour target, string name)
        {
            return invokes.Any(e => e.target == (object)target && e.name == name);
        }

        static void RunInvokes()
        {
            foreach (var e in invokes.ToArray())
            {
                if (!invokes.Contains(e) || e.due > Time.time)
                {
                    continue;
                }
                if (e.repeat > 0f)
                {
                    e.due += e.repeat;
                }
                else
                {
                    invokes.Remove(e);
                }
                if (!e.target)
                {
                    invokes.Remove(e);
                }
                else if (e.target.gameObject.activeInHierarchy)
                {
                    var m = FindMethod(e.target.GetType(), e.name, 0);
                    if (m != null)
                    {
                        Call(e.target, m, new object[0]);
                    }
                    else
                    {
                        Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.name + " couldn't be called.");
                    }
                }
            }
        }

        // ---- scenes and operations ----

        internal static void LoadScene(string name)
        {
            pendingScene = name;
        }

        internal static void AddOperation(AsyncOperation op)
        {
            operations.Add(op);
        }

        internal static void SwitchScene(string name)
        {
            foreach (var r in roots.ToArray())
            {
                if (!r.__keep)
                {
                    DestroyNow(r);
                }
            }
            var view = Resources.Load("Scenes/" + name) as GameObject;
            if (view)
            {
                Object.Instantiate(view).name = name;
            }
        }

        // ---- the frame ----

        /// <summary>Runs one frame of 1/60 s of game time, scaled by Time.timeScale.</summary>
        public static void Frame()
        {
            if (pendingScene != null)
            {
                var s = pendingScene;
                pendingScene = null;
                SwitchScene(s);
            }
            // Every frame advances time by exactly this fixed step, scaled by timeScale, unlike
            // Unity, where the frame length follows the real time each frame took.
            Time.Advance(FrameTime);
            Input.NextFrame();
            foreach (var mb in behaviours.ToArray())
            {
                if (Live(mb) && !mb.__started)
                {
                    mb.__started = true;
                    Send(mb, "Start");
                }
            }
            // FixedUpdate runs exactly once per frame while time is not paused, whereas Unity runs
            // it as many times, possibly none, as whole fixed timesteps fit into the elapsed time.
            if (Time.timeScale > 0f)
            {
                Each("FixedUpdate");
            }
            Each("Update");
            RunInvokes();
            RunRoutines(false);
            foreach (var op in operations.ToArray())
            {
                if (op.Tick())
                {
                    operations.Remove(op);
                }
            }
            Ticked?.Invoke(Time.deltaTime, Time.unscaledDeltaTime);
            Each("LateUpdate");
            RunRoutines(true);
            while (destroyQueue.Count > 0)
            {
                DestroyNow(destroyQueue[0]);
            }
        }

        static bool Live(MonoBehaviour mb)
        {
            return !mb.__destroyed && mb.__awoken && mb.__enabled && mb.gameObject.activeInHierarchy;
        }

        static void Each(string message)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (Live(mb) && mb.__started)
                {
                    var m = FindMethod(mb.GetType(), message, 0);
                    if (m != null)
                    {
                        Call(mb, m, new object[0]);
                    }
                }
            }
        }

        /// <summary>Runs frames until that much unscaled time has passed.</summary>
        public static void Wait(float seconds)
        {
            int n = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        // ---- reset ----

        /// <summary>
        /// Ends the world (OnDisable/OnDestroy) and puts every static of the engine and of the
        /// script assemblies back to its initial value, as a new process would start.
        /// </summary>
        public static void Reset()
        {
            foreach (var r in roots.ToArray())
            {
                DestroyNow(r);
            }
            var asms = new HashSet<Assembly>(EngineConfig.Scripts) { typeof(Engine).Assembly };
            var types = asms.SelectMany(a => a.GetTypes()).ToList();
            foreach (var t in types.ToArray())
            {
                for (var b = t.BaseType; b != null; b = b.BaseType)
                {
                    if (b.IsGenericType && !b.ContainsGenericParameters && !types.Contains(b))
                    {
                        types.Add(b);
                    }
                }
            }
            foreach (var t in types)
            {
                if (t.IsGenericTypeDefinition || t.IsDefined(typeof(KeepOnResetAttribute)) || t.TypeInitializer == null && !t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Any(f => !f.IsLiteral && !f.IsInitOnly))
                {
                    continue;
                }
                try
                {
                    RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsLiteral && !f.IsInitOnly)
                        {
                            f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                        }
                    }
                    if (t.TypeInitializer != null)
                    {
                        // Reflection will not run a type initializer twice; a call from IL does.
                        var rerun = new DynamicMethod("cctor", null, System.Type.EmptyTypes, t.Module, true);
                        var il = rerun.GetILGenerator();
                        il.Emit(OpCodes.Call, t.TypeInitializer);
                        il.Emit(OpCodes.Ret);
                        rerun.Invoke(null, null);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
