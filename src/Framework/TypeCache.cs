/*
 * Caches each Type's public members in a static dictionary so that reflection runs once per type;
 * Get creates the entry on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Framework
{
    public class TypeCache
    {
        public Type type;
        public MemberInfo[] members;

        public TypeCache(Type t)
        {
            type = t;
            members = t.GetMembers();
        }

        public static TypeCache Get<T>()
        {
            return Get(typeof(T));
        }

        public static TypeCache Get(Type type)
        {
            if(cache.ContainsKey(type))
            {
                return cache[type];
            }
            cache.Add(type, new TypeCache(type));
            return cache[type];
        }

        public static void Add(Type type)
        {
            // Dictionary.Add throws if the type is already cached, unlike Get.
            cache.Add(type, new TypeCache(type));
        }

        private static Dictionary<Type, TypeCache> cache = new Dictionary<Type, TypeCache>();

        public MemberInfo GetMember(string name)
        {
            // Returns the first public member with that name, or null; an overloaded name resolves
            // to whichever member GetMembers lists first.
            return members.FirstOrDefault(o=>o.Name == name);
        }
    }
}
