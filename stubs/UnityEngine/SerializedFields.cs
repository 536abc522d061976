// Part of the Unity engine stand-in: Unity's rules for serialized fields, used when a component is added or copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        // The engine's own components keep all their state; scripts keep only what Unity serializes.
        internal static bool IsEngineType(Type type)
        {
            return type.Assembly == s_EngineAssembly;
        }

        internal static List<FieldInfo> CopiedFields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var cached))
                {
                    return cached;
                }
                var fields = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                    && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                {
                    foreach (var field in t.GetFields(InstanceFields))
                    {
                        if (field.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(field.FieldType))
                        {
                            continue;
                        }
                        if (IsEngineType(t) ? !field.IsInitOnly : IsSerializedField(field))
                        {
                            fields.Add(field);
                        }
                    }
                }
                s_Fields[type] = fields;
                return fields;
            }
        }

        private static bool IsSerializedField(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsLiteral)
            {
                return false;
            }
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
            {
                return false;
            }
            return IsSerializableType(field.FieldType);
        }

        internal static bool IsSerializableType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializableElement(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableElement(type.GetGenericArguments()[0]);
            }
            return IsSerializableElement(type);
        }

        private static bool IsSerializableElement(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (IsEngineType(type) && type.IsValueType)
            {
                return true;
            }
            return !type.IsAbstract && !type.IsInterface && !type.IsGenericType && type.IsDefined(typeof(SerializableAttribute), false);
        }

        // Unity creates empty strings, lists, arrays and [Serializable] objects for a script's serialized fields.
        internal static void FillSerializedFields(object target)
        {
            FillSerializedFields(target, 0);
        }

        private static void FillSerializedFields(object target, int depth)
        {
            if (depth > 7 || IsEngineType(target.GetType()))
            {
                return;
            }
            foreach (var field in CopiedFields(target.GetType()))
            {
                if (field.GetValue(target) != null)
                {
                    continue;
                }
                var type = field.FieldType;
                if (type == typeof(string))
                {
                    field.SetValue(target, "");
                }
                else if (type.IsArray)
                {
                    field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type.IsGenericType)
                {
                    field.SetValue(target, Activator.CreateInstance(type));
                }
                else if (!type.IsValueType && !typeof(Object).IsAssignableFrom(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    var value = Activator.CreateInstance(type, true);
                    FillSerializedFields(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }

        // A deep copy as Unity's serializer makes it: references to copied objects point at their copies.
        internal static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            var type = value.GetType();
            if (value is Object unityObject)
            {
                return map.TryGetValue(unityObject, out var copy) ? copy : value;
            }
            if (type.IsPrimitive || type.IsEnum || value is string || value is Type || value is Delegate)
            {
                return value;
            }
            // Plain objects reached twice share one copy here; Unity's serializer, outside
            // SerializeReference, writes each reference inline, so each field gets a copy of its
            // own.
            if (map.TryGetValue(value, out var known))
            {
                return known;
            }
            if (value is Array array)
            {
                var copyArray = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copyArray;
                for (int i = 0; i < array.Length; i++)
                {
                    copyArray.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copyArray;
            }
            if (type.IsGenericType && value is IList list)
            {
                var copyList = (IList)Activator.CreateInstance(type);
                map[value] = copyList;
                foreach (var item in list)
                {
                    copyList.Add(CopyValue(item, map));
                }
                return copyList;
            }
            if (type.IsGenericType && value is IDictionary dictionary)
            {
                var copyDictionary = (IDictionary)Activator.CreateInstance(type);
                map[value] = copyDictionary;
                foreach (DictionaryEntry entry in dictionary)
                {
                    copyDictionary[CopyValue(entry.Key, map)] = CopyValue(entry.Value, map);
                }
                return copyDictionary;
            }
            if (type.IsValueType && IsEngineType(type))
            {
                return value;
            }
            object copyObject;
            if (type.IsValueType)
            {
                copyObject = Activator.CreateInstance(type);
            }
            else if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                copyObject = Activator.CreateInstance(type, true);
                map[value] = copyObject;
            }
            else
            {
                copyObject = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copyObject;
            }
            CopyFields(value, copyObject, map);
            return copyObject;
        }

        internal static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            var type = source.GetType();
            var fields = source is Object || !IsEngineType(type) ? CopiedFields(type) : AllFields(type);
            foreach (var field in fields)
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map));
            }
        }

        private static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (var field in t.GetFields(InstanceFields))
                {
                    if (!field.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        yield return field;
                    }
                }
            }
        }
    }
}
