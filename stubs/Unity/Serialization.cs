// Stand-in for Unity's serialization (UnityEngine): which fields a component keeps, and copying them into a
// clone with references inside the cloned hierarchy pointed at the clone's own objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly object Skip = new object();

        /// <summary>Public fields, and non-public ones marked [SerializeField], from the type down to Component.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool kept = f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly : f.IsDefined(typeof(SerializeField));
                    if (kept && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                object value = Copy(f.GetValue(from), f.FieldType, map);
                if (value != Skip)
                {
                    f.SetValue(to, value);
                }
            }
        }

        static object Copy(object value, Type type, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                // A null list, array or [Serializable] class field stays null in the clone;
                // Unity's serializer gives an empty list or array, or a new instance, instead.
                return typeof(Object).IsAssignableFrom(type) || !type.IsValueType ? null : Skip;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is string || type.IsPrimitive || type.IsEnum || (type.IsValueType && type.IsDefined(typeof(SerializableAttribute))))
            {
                return value;
            }
            if (value is UnityEventBase ev)
            {
                return ev.CloneWith(map);
            }
            if (value is IList list && (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var copies = new List<object>();
                foreach (object item in list)
                {
                    object c = Copy(item, element, map);
                    if (c == Skip)
                    {
                        return Skip;
                    }
                    copies.Add(c);
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, copies.Count);
                    for (int i = 0; i < copies.Count; i++)
                    {
                        array.SetValue(copies[i], i);
                    }
                    return array;
                }
                var result = (IList)Activator.CreateInstance(type);
                copies.ForEach(c => result.Add(c));
                return result;
            }
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute)))
            {
                // No constructor or field initializer runs here, so fields that are not serialized
                // keep default values; Unity constructs the object normally.
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, map);
                return copy;
            }
            return Skip;
        }
    }
}
