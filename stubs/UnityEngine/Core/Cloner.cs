// Stand-in for the Unity engine (UnityEngine): Instantiate's copy of an object tree with its
// components and their serialized fields, references inside the tree pointed at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();
        private static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = original as GameObject;
            if (sourceRoot == null && original is Component)
            {
                sourceRoot = ((Component)original).gameObject;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (sourceRoot == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                copy.name = original.name + "(Clone)";
                map[original] = copy;
                CopyFields(original, copy, map);
                EngineLoop.CallMessage(copy, "Awake");
                EngineLoop.CallMessage(copy, "OnEnable");
                return copy;
            }

            GameObject cloneRoot = null;
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            EngineLoop.Build(() =>
            {
                cloneRoot = CloneTree(sourceRoot, map, pairs);
                cloneRoot.name = sourceRoot.name + "(Clone)";
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
                Transform src = sourceRoot.transform;
                // Without a parent, the clone takes the source's local position, rotation and
                // scale as its world values, while Unity places an unparented clone at the
                // original's world position and rotation.
                if (parent != null)
                {
                    cloneRoot.transform.SetParent(parent, false);
                    // Only position and rotation are set here, so a scaled parent changes the
                    // clone's world scale, which Unity's Instantiate keeps when worldPositionStays
                    // is true.
                    if (worldPositionStays)
                    {
                        cloneRoot.transform.position = src.position;
                        cloneRoot.transform.rotation = src.rotation;
                    }
                }
            });
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject clone = new GameObject(source.name);
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.SetActive(source.activeSelf);
            map[source] = clone;
            if (source.transform is RectTransform)
            {
                clone.AddComponent<RectTransform>();
            }
            clone.transform.CopyLocal(source.transform);
            map[source.transform] = clone.transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component copy = clone.GetComponent(c.GetType());
                if (copy == null || map.ContainsValue(copy))
                {
                    copy = clone.AddComponent(c.GetType());
                }
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    ((Behaviour)copy).enabled = b.enabled;
                }
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childClone = CloneTree(child.gameObject, map, pairs);
                childClone.transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        #region Fields

        internal static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> fields;
            if (s_Fields.TryGetValue(type, out fields))
            {
                return fields;
            }
            fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == s_EngineAssembly;
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject))
                {
                    break;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    if (engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType)))
                    {
                        fields.Add(f);
                    }
                }
            }
            s_Fields[type] = fields;
            return fields;
        }

        /// <summary>
        /// As Unity's serializer does on a new object: a serialized array, list or serializable
        /// class that is null becomes an empty one.
        /// </summary>
        internal static void InitSerializedDefaults(object target, int depth = 0)
        {
            if (depth > 7 || target.GetType().Assembly == s_EngineAssembly)
            {
                return;
            }
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    continue;
                }
                Type type = f.FieldType;
                if (type.IsArray)
                {
                    f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type == typeof(string))
                {
                    f.SetValue(target, "");
                }
                else if (!type.IsValueType && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    object value = Activator.CreateInstance(type);
                    f.SetValue(target, value);
                    InitSerializedDefaults(value, depth + 1);
                }
            }
        }

        /// <summary>
        /// Jagged arrays, lists of lists and any struct pass this check, while Unity serializes no
        /// nested collection and serializes a custom struct only when it is marked Serializable.
        /// </summary>
        private static bool IsSerializable(Type type)
        {
            if (type.IsArray)
            {
                // Unity serializes one-dimensional arrays only.
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                return type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(type.GetGenericArguments()[0]);
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (!type.IsInterface && !type.IsAbstract && type != typeof(object) && (type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false)));
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || depth > 10)
            {
                return null;
            }
            Type type = value.GetType();
            Object engineObject = value as Object;
            if (engineObject != null)
            {
                Object mapped;
                return map.TryGetValue(engineObject, out mapped) ? mapped : engineObject;
            }
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate)
            {
                return value is Delegate ? null : value;
            }
            if (type.IsArray)
            {
                Array array = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (value is IList && type.IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object copied = CopyValue(item, map, depth + 1);
                    if (copied != null || !(item is Delegate))
                    {
                        list.Add(copied);
                    }
                }
                return list;
            }
            if (type.IsValueType)
            {
                // A struct is returned as it is, so Object references inside it still point into
                // the original tree, while Unity's Instantiate points them at the clones.
                return value;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == s_EngineAssembly)
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                foreach (FieldInfo f in SerializedFields(type))
                {
                    f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                }
                return copy;
            }
            return null;
        }

        #endregion
    }
}
