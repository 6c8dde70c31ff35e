/*
 * Base MonoBehaviour for framework scripts. It forwards Unity's lifecycle messages to overridable
 * methods: Awake to Init, Start to Active, OnDestroy to Remove, enable and disable to Enable, and
 * Update and FixedUpdate to the *Logic methods. It also carries a per-object string-keyed event
 * table with subscribe, unsubscribe and emit. Subclasses that override Init or Active must call
 * the base method, or __Inited or __Active stays false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Framework
{
    public class BaseScript : MonoBehaviour, IEventEmitter
    {
        protected bool __inited = false;
        protected bool __active = false;
        /// <summary>
        /// Maps an event name to its callbacks. A list stays in the map after its last callback is
        /// removed, which is why IsOnEvent checks the count.
        /// </summary>
        protected Dictionary<string, List<EventDelegate>> events = new Dictionary<string, List<EventDelegate>>();

        public static App App
        {
            get
            {
                return Framework.App.Instance;
            }
        }

        /// <summary>
        /// Uses string.Format, so literal braces in the format must be doubled.
        /// </summary>
        public static void log(string format, params object[] args)
        {
            print(string.Format(format, args));
        }

        public static void logWarning(string format, params object[] args)
        {
            UnityEngine.Debug.LogWarning(string.Format(format, args));
        }

        public static void logError(string format, params object[] args)
        {
            UnityEngine.Debug.LogError(string.Format(format, args));
        }

        public bool __Inited
        {
            get { return __inited; }
        }

        public bool __Active
        {
            get { return __active; }
        }

        protected virtual void Init()
        {
            __inited = true;
        }

        protected virtual void Active()
        {
            __active = true;
        }

        protected virtual void Remove()
        {
        }

        protected virtual void Enable(bool en)
        {
        }

        protected virtual void UpdateLogic()
        {
        }

        protected virtual void FixedUpdateLogic()
        {
        }

        protected virtual void OnSerialize()
        {
        }

        protected virtual void OnDeserialize()
        {
        }

        void Awake()
        {
            Init();
        }

        void Start()
        {
            Active();
        }

        void OnDestroy()
        {
            Remove();
        }

        void OnEnable()
        {
            Enable(true);
        }

        void OnDisable()
        {
            Enable(false);
        }

        void Update()
        {
            UpdateLogic();
        }

        void FixedUpdate()
        {
            FixedUpdateLogic();
        }

        public void OnEvent(string name, EventDelegate cb)
        {
            List<EventDelegate> list = null;

            if (!events.ContainsKey(name))
            {
                list = new List<EventDelegate>(4);
                events[name] = list;
            }
            else
            {
                list = events[name];
            }

            // The same delegate registered twice under one name is kept once, so it fires once per
            // emit.
            if (!list.Contains(cb))
            {
                list.Add(cb);
            }
        }

        public void OffEvent(string name, EventDelegate cb)
        {
            if (events.ContainsKey(name))
            {
                var list = events[name];
                list.Remove(cb);
            }
        }

        public void EmitEvent(string name, params object[] args)
        {
            if (events.ContainsKey(name))
            {
                var list = new List<EventDelegate>(events[name]);

                // A copy is walked, so a callback added or removed during the emit does not change
                // who is called this time.
                for (var i = 0; i < list.Count; i++)
                {
                    var ev = list[i];
                    // Every callback receives the same args array.
                    ev(args);
                }
            }
        }

        public bool IsOnEvent(string name)
        {
            if (events.ContainsKey(name))
            {
                var list = events[name];
                return list.Count > 0;
            }
            return false;
        }

        /// <summary>
        /// Searches by name below this object. See Transform.GetChild&lt;T&gt; for the shallow and
        /// deep rules.
        /// </summary>
        public T GetChild<T>(string name, bool deep = false) where T : Component
        {
            return transform.GetChild<T>(name, deep);
        }
    }
}
