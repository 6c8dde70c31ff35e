// Stand-in for UnityEngine.Events (Unity engine): UnityEvent with persistent (view-set) listeners
// and runtime listeners, invoked synchronously.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.Json;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>A listener stored with the view: a method by name on a target, with an optional argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public JsonElement? arg;

        internal void Invoke(object[] args)
        {
            if (!target)
            {
                return;
            }
            var all = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == method).ToArray();
            MethodInfo mi;
            object[] pass;
            if (arg.HasValue)
            {
                mi = all.FirstOrDefault(m => m.GetParameters().Length == 1);
                pass = mi == null ? null : new[] { arg.Value.Deserialize(mi.GetParameters()[0].ParameterType) };
            }
            else
            {
                mi = all.FirstOrDefault(m => m.GetParameters().Length == args.Length) ?? all.FirstOrDefault(m => m.GetParameters().Length == 0);
                pass = mi != null && mi.GetParameters().Length == 0 ? new object[0] : args;
            }
            if (mi == null)
            {
                Debug.LogError("Persistent listener " + target.GetType().Name + "." + method + " not found.");
                return;
            }
            Engine.Call(target, mi, pass);
        }
    }

    public abstract class UnityEventBase
    {
        public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        internal List<Delegate> __listeners = new List<Delegate>();

        public int GetPersistentEventCount()
        {
            return m_PersistentCalls.Count;
        }

        public void RemoveAllListeners()
        {
            __listeners.Clear();
        }

        protected void Add(Delegate d)
        {
            if (d != null)
            {
                __listeners.Add(d);
            }
        }

        protected void Fire(params object[] args)
        {
            // Every stored call runs here; Unity skips persistent calls whose call state is Off.
            foreach (var call in m_PersistentCalls.ToArray())
            {
                call.Invoke(args);
            }
            foreach (var d in __listeners.ToArray())
            {
                try
                {
                    d.DynamicInvoke(args);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        internal UnityEventBase Clone(Dictionary<Object, Object> map)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var c in m_PersistentCalls)
            {
                var target = c.target != null && map.TryGetValue(c.target, out var m) ? m : c.target;
                e.m_PersistentCalls.Add(new PersistentCall { target = target, method = c.method, arg = c.arg });
            }
            return e;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { Fire(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { Fire(arg0); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void Invoke(T0 arg0, T1 arg1) { Fire(arg0, arg1); }
    }
}
