// Stand-in for UnityEngine.GameObject (Unity engine): components, activation and the
// hierarchy queries the scripts use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> __components = new List<Component>();
        internal bool __active = true;
        internal bool __asset;
        internal bool __keep;
        internal Transform __transform;

        /// <summary>
        /// Any string is taken as a tag here; Unity throws when the tag set is not defined in the
        /// tag manager.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            __transform = new Transform();
            Attach(__transform);
            Engine.AddRoot(this);
        }

        internal GameObject(string name, bool rect, bool asset)
        {
            this.name = name;
            __asset = asset;
            __transform = rect ? new RectTransform() : new Transform();
            Attach(__transform);
        }

        internal void Attach(Component c)
        {
            c.__gameObject = this;
            __components.Add(c);
        }

        public Transform transform
        {
            get { return __transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return __active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = __transform; t != null; t = t.__parent)
                {
                    if (!t.__gameObject.__active)
                    {
                        return false;
                    }
                }
                return !__asset && !__destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (value == __active)
            {
                return;
            }
            bool before = activeInHierarchy;
            __active = value;
            Engine.ActivationChanged(this, before);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            return Engine.AddComponent(this, type, true);
        }

        public T GetComponent<T>()
        {
            foreach (var c in __components)
            {
                if (c is T t && !c.__destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return __components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.__destroyed);
        }

        public T[] GetComponents<T>()
        {
            return __components.Where(c => !c.__destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            var all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(__transform, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            var go = t.__gameObject;
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (var c in go.__components)
            {
                if (c is T x && !c.__destroyed)
                {
                    list.Add(x);
                }
            }
            foreach (var child in t.__children.ToArray())
            {
                Collect(child, includeInactive, list);
            }
        }
    }
}
