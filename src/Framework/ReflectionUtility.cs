using System;
using System.Reflection;

namespace Framework
{
    /// <summary>
    /// Reads and writes members found by name or MemberInfo. Errors thrown by an invoked method,
    /// getter or setter surface as they are, not wrapped in TargetInvocationException.
    /// </summary>
    public static class ReflectionUtility
    {
        /// <summary>
        /// Every type of the game assembly, nested and non-public ones included.
        /// </summary>
        public static Type[] GetTypes()
        {
            return typeof(ReflectionUtility).Assembly.GetTypes();
        }

        /// <summary>
        /// A public field of t, static ones of base classes included; null when there is none.
        /// </summary>
        public static object GetFieldValue(Type t, string name, object obj = null)
        {
            var f = t.GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance
                | BindingFlags.FlattenHierarchy);
            return f != null ? f.GetValue(obj) : null;
        }

        /// <summary>
        /// A method is called with no arguments and its result returned; a field or property gives
        /// its value. A null target or a missing member gives null.
        /// </summary>
        public static object GetMemberValue(object target, string name)
        {
            if (target == null)
            {
                return null;
            }
            var m = TypeCache.Get(target.GetType()).GetMember(name);
            return m != null ? GetMemberValue(m, target) : null;
        }

        public static object GetMemberValue(MemberInfo m, object obj)
        {
            if (m is FieldInfo)
            {
                return ((FieldInfo)m).GetValue(obj);
            }
            if (m is PropertyInfo)
            {
                return ((PropertyInfo)m).GetValue(obj, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            if (m is MethodInfo)
            {
                return ((MethodInfo)m).Invoke(obj, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            return null;
        }

        /// <summary>
        /// A null or other kind of member is left alone.
        /// </summary>
        public static void SetMemberValue(MemberInfo m, object value, object obj)
        {
            if (m is FieldInfo)
            {
                ((FieldInfo)m).SetValue(obj, value);
            }
            else if (m is PropertyInfo)
            {
                ((PropertyInfo)m).SetValue(obj, value, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }

        public static bool IsMemberField(MemberInfo m)
        {
            return m is FieldInfo;
        }

        public static bool IsMemberProperty(MemberInfo m)
        {
            return m is PropertyInfo;
        }

        public static FieldInfo GetMemberFieldInfo(MemberInfo m)
        {
            return m as FieldInfo;
        }

        /// <summary>
        /// The field or property type; null for a null or other kind of member.
        /// </summary>
        public static Type GetMemberType(MemberInfo m)
        {
            if (m is FieldInfo)
            {
                return ((FieldInfo)m).FieldType;
            }
            if (m is PropertyInfo)
            {
                return ((PropertyInfo)m).PropertyType;
            }
            return null;
        }
    }
}
