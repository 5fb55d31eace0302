// Stand-in for what the editor's inspector and a scene file do: set and read an object's serialized fields.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public static class Inspector
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Sets a field, private ones and those of base classes too; a list becomes the field's array.</summary>
        public static T Set<T>(T target, string field, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, Flags);
                if (info == null) continue;
                if (value is IList list && info.FieldType.IsArray && !info.FieldType.IsInstanceOfType(value))
                {
                    Array array = Array.CreateInstance(info.FieldType.GetElementType(), list.Count);
                    for (int i = 0; i < list.Count; i++) array.SetValue(list[i], i);
                    value = array;
                }
                // A blank placeholder that the scene replaces is not part of the scene.
                if (info.GetValue(target) is Component old && old != (value as Component) && Headless.IsPlaceholder(old.gameObject))
                    Object.DestroyImmediate(old.gameObject);
                info.SetValue(target, value);
                return target;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Reads a field or a property, private ones and those of base classes too.</summary>
        public static object Get(object target, string member)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(member, Flags);
                if (field != null) return field.GetValue(target);
                PropertyInfo property = type.GetProperty(member, Flags);
                if (property != null && property.GetMethod != null) return property.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, member);
        }
    }
}
