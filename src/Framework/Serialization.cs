/*
 * Converts objects to and from the JsonObject and JsonArray types by reflection. GetDataType sorts
 * each type into Base, Array, Object or Class, and ToJsonObject and FromJsonObject recurse over
 * that split, reading and writing the public members listed by TypeCache. FromJsonOverwrite passes
 * an existing instance down, so only the top-level object is filled in place, while nested lists,
 * dictionaries and classes are built new.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Framework
{
    public static class Serialization
    {
        private static Type typeString = typeof(string);
        private static Type typeEnumerable = typeof(IEnumerable<>);
        private static Type typeDictionary = typeof(IDictionary<,>);
        /// <summary>
        /// Names such as IEnumerable`1 are kept because GetInterface looks interfaces up by name.
        /// </summary>
        private static string typeEnumerableName = typeEnumerable.Name;
        private static string typeDictionaryName = typeDictionary.Name;

        public enum DataType
        {
            Base,
            Array,
            Object,
            Class
        }

        private static DataType GetDataType(Type t)
        {
            // Primitives and strings pass through unchanged; other non-generic types, including
            // arrays like int[], enums and decimal, fall to Class.
            if(t.IsPrimitive || t == typeString)
            {
                return DataType.Base;
            }
            if(t.IsGenericType)
            {
                Type def = t.GetGenericTypeDefinition();
                // The dictionary test comes first because generic dictionaries also implement
                // IEnumerable<>, and would otherwise be treated as Array.
                if(def.GetInterface(typeDictionaryName) != null)
                {
                    return DataType.Object;
                }
                if(def.GetInterface(typeEnumerableName) != null)
                {
                    return DataType.Array;
                }
            }
            return DataType.Class;
        }

        private static object ToJsonObject(object obj)
        {
            // A null member is written as JSON null.
            if(obj == null) return null;
            Type t = obj.GetType();
            DataType dt = GetDataType(t);
            switch(dt)
            {
                case DataType.Base:
                    return obj;

                case DataType.Array:
                    {
                        JsonArray ja = new JsonArray();
                        IEnumerable ie = (IEnumerable)obj;
                        foreach(var e in ie)
                        {
                            ja.Add(ToJsonObject(e));
                        }
                        return ja;
                    }

                case DataType.Object:
                    {
                        JsonObject jo = new JsonObject();
                        IDictionary id = (IDictionary)obj;
                        foreach(var key in id.Keys)
                        {
                            // JSON keys must be strings, so other key types are written with
                            // ToString; for example, int 5 becomes "5".
                            string k = key is string ? (string)key : key.ToString();
                            jo[k] = ToJsonObject(id[key]);
                        }
                        return jo;
                    }

                case DataType.Class:
                default:
                    {
                        JsonObject jc = new JsonObject();
                        var tc = TypeCache.Get(t);
                        // Only public members reach here because TypeCache uses GetMembers;
                        // methods and other members that are neither fields nor properties are
                        // skipped.
                        foreach(var mbr in tc.members)
                        {
                            if(ReflectionUtility.IsMemberField(mbr))
                            {
                                // Static fields are left out, so shared state is not written with
                                // each instance.
                                if(!ReflectionUtility.GetMemberFieldInfo(mbr).IsStatic)
                                    jc[mbr.Name] = ToJsonObject(ReflectionUtility.GetMemberValue(mbr, obj));
                            }
                            else if(ReflectionUtility.IsMemberProperty(mbr))
                            {
                                jc[mbr.Name] = ToJsonObject(ReflectionUtility.GetMemberValue(mbr, obj));
                            }
                        }
                        return jc;
                    }

            }
        }

        private static object FromJsonObject(object obj, Type type, object instance = null)
        {
            DataType dt = GetDataType(type);
            switch(dt)
            {
                case DataType.Base:
                    {
                        // Convert.ChangeType turns the parsed JSON value into the target type; for
                        // example, a parsed number becomes an int field value.
                        return Convert.ChangeType(obj, type);
                    }
                case DataType.Array:
                    {
                        // With an instance, parsed elements are appended to the items it already
                        // holds.
                        object o = instance ?? Activator.CreateInstance(type);
                        JsonArray ja = (JsonArray)obj;
                        // A JSON null leaves the list empty, or unchanged when an instance was
                        // given.
                        if(ja != null)
                        {
                            IList list = (IList)o;
                            Type[] gType = type.GetGenericArguments();
                            Type etype = gType[0];
                            for(int i=0; i<ja.Count; ++i)
                            {
                                // Elements are typed by the first generic argument, so List<int>
                                // reads each entry as an int.
                                object eo = FromJsonObject(ja[i], etype);
                                list.Add(eo);
                            }
                        }
                        return o;
                    }
                case DataType.Object:
                    {
                        object o = instance ?? Activator.CreateInstance(type);
                        JsonObject jo = (JsonObject)obj;
                        if(jo != null)
                        {
                            IDictionary dictionary = (IDictionary)o;
                            Type[] gType = type.GetGenericArguments();
                            Type vType = gType[1];
                            foreach(var kp in jo)
                            {
                                object eo = FromJsonObject(kp.Value, vType);
                                // JSON keys are converted to the dictionary's key type, e.g. "5"
                                // back to int 5.
                                dictionary[Convert.ChangeType(kp.Key, gType[0])] = eo;
                            }
                        }
                        return o;
                    }

                case DataType.Class:
                default:
                    {
                        object o = instance ?? Activator.CreateInstance(type);
                        JsonObject jo = (JsonObject)obj;
                        if(jo != null)
                        {
                            var tc = TypeCache.Get(type);
                            // Only keys present in the JSON are set, so members missing from it
                            // keep their current or default values; this is what lets
                            // FromJsonOverwrite update an object in place.
                            foreach(var kp in jo)
                            {
                                var mbr = tc.GetMember(kp.Key);
                                // Nested values get no instance, so a member that is a list or
                                // class is replaced with a new object rather than filled.
                                object eo = FromJsonObject(kp.Value, ReflectionUtility.GetMemberType(mbr));
                                ReflectionUtility.SetMemberValue(mbr, eo, o);
                            }
                        }
                        return o;
                    }
            }
        }

        public static string ToJson(object obj)
        {
            return ToJsonObject(obj).ToString();
        }

        public static object FromJson(string json, Type type)
        {
            // The text is parsed as a JSON object, so the top-level value must be an object.
            JsonObject jo = JSON.DeserializeObject<JsonObject>(json);
            return FromJsonObject(jo, type);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        /// <summary>
        /// 根据json串覆盖原有对象
        /// </summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonObject jo = JSON.DeserializeObject<JsonObject>(json);
            // The instance's runtime type drives the member lookup, so members declared in derived
            // classes are filled too.
            FromJsonObject(jo, objectToOverwrite.GetType(), objectToOverwrite);
        }
    }
}
