// Stand-in for Unity's serializer as Instantiate and AddComponent use it (Unity engine): deep
// clone of a hierarchy with serialized field values, references inside the clone remapped, and
// null serialized fields filled as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool IsEngine(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        /// <summary>The fields Unity would serialize on this object, base classes included.</summary>
        internal static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType) || f.Name.StartsWith("__"))
                    {
                        continue;
                    }
                    if (IsEngine(t) || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)
                || IsEngine(t) && t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false) && t != typeof(object) && !t.IsAbstract && !t.IsInterface && !t.IsGenericType && (t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null);
        }

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original is GameObject go)
            {
                var map = new Dictionary<Object, Object>();
                var clone = CloneTree(go.transform, map);
                foreach (var kv in map)
                {
                    if (kv.Key is Component src)
                    {
                        CopyFields(src, (Component)kv.Value, map);
                    }
                }
                var cgo = clone.gameObject;
                cgo.name = go.name + "(Clone)";
                if (parent != null)
                {
                    clone.SetParent(parent, false);
                }
                else
                {
                    Engine.SetAsset(cgo, false);
                    Engine.AddRoot(cgo);
                    Engine.ActivationChanged(cgo, false);
                }
                return cgo;
            }
            if (original is Component c)
            {
                var copy = (GameObject)Instantiate(c.gameObject, parent);
                // With several components of this type on the object this returns the first copy,
                // while Unity's Instantiate returns the copy of the very component passed in.
                return copy.GetComponent(c.GetType());
            }
            var o = (Object)Activator.CreateInstance(original.GetType(), true);
            // Other objects, such as a ScriptableObject, get a shallow copy here: lists, arrays
            // and [Serializable] instances are shared with the original and null fields are not
            // filled, while Unity's Instantiate gives the copy its own serialized data.
            foreach (var f in Serialized(original.GetType()))
            {
                f.SetValue(o, f.GetValue(original));
            }
            o.name = original.name + "(Clone)";
            return o;
        }

        static Transform CloneTree(Transform src, Dictionary<Object, Object> map)
        {
            var sgo = src.gameObject;
            var go = new GameObject(sgo.name, src is RectTransform, true) { tag = sgo.tag };
            go.__active = sgo.__active;
            map[sgo] = go;
            map[src] = go.transform;
            foreach (var c in sgo.__components)
            {
                if (c is Transform || c.__destroyed)
                {
                    continue;
                }
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                map[c] = nc;
                EngineConfig.Scripts.Add(c.GetType().Assembly);
                if (c is Behaviour b)
                {
                    ((Behaviour)nc).__enabled = b.__enabled;
                }
            }
            foreach (var child in src.__children)
            {
                if (!child.__destroyed)
                {
                    var cc = CloneTree(child, map);
                    cc.__parent = go.transform;
                    go.transform.__children.Add(cc);
                }
            }
            return go.transform;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (var f in Serialized(src.GetType()))
            {
                f.SetValue(dst, Copy(f.GetValue(src), map, IsEngine(f.DeclaringType)));
            }
            FillDefaults(dst);
        }

        static object Copy(object value, Dictionary<Object, Object> map, bool engine)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var m) ? m : o;
                case UnityEventBase e:
                    return e.Clone(map);
                case string _:
                    return value;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        // A null element stays null in the copy; Unity's serializer turns a null
                        // element of a [Serializable] class into a new instance.
                        arr.SetValue(Copy(a.GetValue(i), map, engine), i);
                    }
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                    {
                        nl.Add(Copy(item, map, engine));
                    }
                    return nl;
            }
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || IsEngine(t) && t.IsValueType)
            {
                return value;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !IsEngine(t))
            {
                var n = t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true);
                foreach (var f in Serialized(t))
                {
                    f.SetValue(n, Copy(f.GetValue(value), map, false));
                }
                return n;
            }
            return value;
        }

        /// <summary>Null serialized strings, arrays, lists, events and [Serializable] objects get values.</summary>
        internal static void FillDefaults(object obj, int depth = 0)
        {
            if (depth > 7)
            {
                return;
            }
            foreach (var f in Serialized(obj.GetType()))
            {
                var t = f.FieldType;
                if (f.GetValue(obj) != null || t.IsValueType || typeof(Object).IsAssignableFrom(t))
                {
                    continue;
                }
                object v = null;
                if (t == typeof(string))
                {
                    v = "";
                }
                else if (t.IsArray)
                {
                    v = Array.CreateInstance(t.GetElementType(), 0);
                }
                else if (!t.IsAbstract && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    && (typeof(UnityEventBase).IsAssignableFrom(t) || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || t.IsDefined(typeof(SerializableAttribute), false)))
                {
                    v = Activator.CreateInstance(t, true);
                    if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEventBase).IsAssignableFrom(t))
                    {
                        FillDefaults(v, depth + 1);
                    }
                }
                if (v != null)
                {
                    f.SetValue(obj, v);
                }
            }
        }
    }
}
