// Stand-in for UnityEngine.Object (Unity engine): fake null, Instantiate, deferred Destroy,
// DontDestroyOnLoad and FindObjectsOfType, on the headless world kept by Engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal bool __destroyed;
        internal readonly int __id = ++nextId;
        string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return __id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && __destroyed;
        }

        public override int GetHashCode()
        {
            return __id;
        }

        public static implicit operator bool(Object o)
        {
            return o is object && !o.__destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.__destroyed, bn = b is null || b.__destroyed;
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null);
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go)
            {
                // Marks the root of whatever hierarchy the object is in, while Unity acts only on
                // root GameObjects and their components and merely warns for a child.
                go.transform.root.gameObject.__keep = true;
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in Engine.AllObjects())
            {
                if (go.activeInHierarchy)
                {
                    foreach (var c in go.__components)
                    {
                        if (c is T t && !c.__destroyed)
                        {
                            list.Add(t);
                        }
                    }
                }
            }
            return list.ToArray();
        }
    }
}
