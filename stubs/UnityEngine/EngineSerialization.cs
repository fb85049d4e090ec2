// Stand-in for the Unity engine's serialization rules (which fields a scene, a prefab or
// JsonUtility carries), and the two uses of them that scenes and prefabs would need here: blank
// placeholders for serialized references that no scene fills, and the field copy of Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class EngineSerialization
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // Public or [SerializeField], not static, not readonly, not [NonSerialized].
        public static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out result))
                {
                    return result;
                }
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && IsSerializableType(field.FieldType))
                    {
                        fields.Add(field);
                    }
                }
            }
            result = fields.ToArray();
            lock (s_Fields)
            {
                s_Fields[type] = result;
            }
            return result;
        }

        public static bool IsSerializableType(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializableElement(type.GetElementType());
            }
            if (IsList(type))
            {
                return IsSerializableElement(type.GetGenericArguments()[0]);
            }
            return IsSerializableClass(type);
        }

        private static bool IsSerializableElement(Type type)
        {
            return !type.IsArray && !IsList(type) && IsSerializableType(type);
        }

        public static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        // A [Serializable] class or struct of the program (or of a stand-in), not generic.
        public static bool IsSerializableClass(Type type)
        {
            return !type.IsGenericType && !type.IsAbstract && !type.IsInterface && !typeof(Delegate).IsAssignableFrom(type)
                && type.Assembly != typeof(object).Assembly && type.IsDefined(typeof(SerializableAttribute), false);
        }

        // What the engine gives a null string, array or list field: an empty one (null for other
        // types).
        public static object EmptyValue(Type type)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (IsList(type))
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }

        // A type of the engine and UI stand-ins (namespaces UnityEngine* and TMPro).
        public static bool IsEngineType(Type type)
        {
            string ns = type.Namespace ?? string.Empty;
            return ns == "UnityEngine" || ns.StartsWith("UnityEngine.") || ns == "TMPro";
        }

        public static object NewInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }
    }

    // Fills the null serialized fields of a new component or asset, as a scene or prefab would:
    // strings become empty, arrays and lists empty, [Serializable] classes new instances (the fields
    // of [Serializable] structs filled in place),
    // GameObjects and components a child GameObject (carrying the component), other engine
    // objects a blank asset. Child objects stop at a fixed depth so that types that name each
    // other end.
    internal static class Placeholders
    {
        private const int MaxObjectDepth = 3;
        /// <summary>
        /// Unity creates nested [Serializable] class instances down to its serialization depth
        /// limit of 10. Here Make builds at most seven nested levels below the component, since an
        /// instance is made only while classDepth is under 7, so deeper class fields stay null.
        /// </summary>
        private const int MaxClassDepth = 7;

        [ThreadStatic]
        private static int s_ObjectDepth;

        public static void Fill(Component component)
        {
            FillFields(component, component.m_GameObject, 0);
        }

        public static void FillAsset(object asset)
        {
            FillFields(asset, null, 0);
        }

        private static void FillFields(object target, GameObject owner, int classDepth)
        {
            foreach (FieldInfo field in EngineSerialization.SerializedFields(target.GetType()))
            {
                if (field.FieldType.IsValueType)
                {
                    // A [Serializable] struct is serialized in place: its own fields are filled.
                    if (!field.FieldType.IsEnum && EngineSerialization.IsSerializableClass(field.FieldType) && classDepth < MaxClassDepth)
                    {
                        object boxed = field.GetValue(target);
                        FillFields(boxed, owner, classDepth + 1);
                        field.SetValue(target, boxed);
                    }
                    continue;
                }
                if (field.GetValue(target) != null)
                {
                    continue;
                }
                object value = Make(field.FieldType, field.Name, owner, classDepth);
                if (value != null)
                {
                    field.SetValue(target, value);
                }
            }
        }

        private static object Make(Type type, string name, GameObject owner, int classDepth)
        {
            object empty = EngineSerialization.EmptyValue(type);
            if (empty != null)
            {
                return empty;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return MakeObject(type, name, owner);
            }
            if (EngineSerialization.IsSerializableClass(type) && classDepth < MaxClassDepth)
            {
                object instance = EngineSerialization.NewInstance(type);
                FillFields(instance, owner, classDepth + 1);
                return instance;
            }
            return null;
        }

        private static object MakeObject(Type type, string name, GameObject owner)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // In Unity, a GameObject or component field that no scene or prefab assigns stays
                // null. Here it gets a new child object under the owner. Each placeholder child
                // raises s_ObjectDepth, so a chain of components whose fields name further
                // components stops after three nested children, and the next field stays null.
                if ((object)owner == null || s_ObjectDepth >= MaxObjectDepth)
                {
                    return null;
                }
                if (type != typeof(GameObject) && (type.IsAbstract || type == typeof(Component)))
                {
                    return null;
                }
                s_ObjectDepth++;
                try
                {
                    GameObject child = new GameObject(name);
                    child.m_Transform.SetParent(owner.m_Transform, false);
                    if (type == typeof(GameObject))
                    {
                        // A blank object that a field names stands for a UI object of the scene.
                        child.m_IsBlankPlaceholder = true;
                        child.UseRectTransform();
                        return child;
                    }
                    return child.AddComponent(type);
                }
                finally
                {
                    s_ObjectDepth--;
                }
            }
            // In Unity an unassigned sprite, clip, material or other asset field stays null. Here
            // a non-abstract type gets a new blank asset named after the field; a ScriptableObject
            // is made through CreateInstance.
            return BlankAsset(type, name);
        }

        // A blank engine asset (sprite, clip, texture, material, ScriptableObject, ...).
        public static Object BlankAsset(Type type, string name)
        {
            if (type.IsAbstract || type == typeof(Object))
            {
                return null;
            }
            Object asset;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                asset = ScriptableObject.CreateInstance(type);
            }
            else
            {
                asset = (Object)EngineSerialization.NewInstance(type);
            }
            asset.name = name;
            return asset;
        }
    }

    // Instantiate: a copy of a GameObject tree with its components and their serialized field
    // values; references to objects inside the copied tree point at the copies.
    internal static class ObjectCopier
    {
        private const int MaxClassDepth = 10;
        private static readonly object Skip = new object();

        public static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original.m_Destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = original as GameObject;
            Component sourceComponent = original as Component;
            if ((object)sourceComponent != null)
            {
                sourceRoot = sourceComponent.m_GameObject;
            }
            if ((object)sourceRoot == null)
            {
                Object copy = (Object)original.MemberwiseCloneObject();
                copy.m_Destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject cloneRoot = CloneTree(sourceRoot, null, map, pairs);
            cloneRoot.name = sourceRoot.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyComponent(pair.Key, pair.Value, map);
            }
            if ((object)parent != null)
            {
                cloneRoot.m_Transform.SetParent(parent, false);
            }
            if (position.HasValue)
            {
                cloneRoot.m_Transform.position = position.Value;
            }
            if (rotation.HasValue)
            {
                cloneRoot.m_Transform.rotation = rotation.Value;
            }
            if (sourceRoot.m_ActiveSelf)
            {
                cloneRoot.SetActive(true);
            }
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject clone = new GameObject(source.name);
            clone.m_ActiveSelf = parent == null ? false : source.m_ActiveSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.m_IsScenePlaceholder = source.m_IsScenePlaceholder;
            clone.m_IsBlankPlaceholder = source.m_IsBlankPlaceholder;
            map[source] = clone;
            Transform from = source.m_Transform;
            if (from is RectTransform)
            {
                clone.UseRectTransform();
            }
            Transform to = clone.m_Transform;
            map[from] = to;
            if ((object)parent != null)
            {
                to.m_Parent = parent;
                parent.m_Children.Add(to);
            }
            RectTransform fromRect = from as RectTransform;
            RectTransform toRect = to as RectTransform;
            if ((object)fromRect != null && (object)toRect != null)
            {
                toRect.anchorMin = fromRect.anchorMin;
                toRect.anchorMax = fromRect.anchorMax;
                toRect.pivot = fromRect.pivot;
                toRect.sizeDelta = fromRect.sizeDelta;
            }
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            foreach (Component component in source.m_Components.ToArray())
            {
                if (component is Transform || component.m_Destroyed)
                {
                    continue;
                }
                Component copy = StandInPlayerLoop.CreateComponent(clone, component.GetType());
                Behaviour behaviour = component as Behaviour;
                if ((object)behaviour != null)
                {
                    ((Behaviour)copy).m_Enabled = behaviour.m_Enabled;
                }
                map[component] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(component, copy));
            }
            foreach (Transform child in from.m_Children.ToArray())
            {
                if (!child.m_GameObject.m_Destroyed)
                {
                    CloneTree(child.m_GameObject, to, map, pairs);
                }
            }
            return clone;
        }

        private static void CopyComponent(Component source, Component copy, Dictionary<object, object> map)
        {
            foreach (FieldInfo field in ComponentFields(source.GetType()))
            {
                object value = CopyValue(field.GetValue(source), map, 0);
                if (!ReferenceEquals(value, Skip))
                {
                    field.SetValue(copy, value);
                }
            }
        }

        // The program's components carry their serialized fields; the engine and UI stand-ins'
        // own components (namespaces UnityEngine* and TMPro) carry all their fields, since they
        // keep their state in plain fields and auto-properties.
        private static IEnumerable<FieldInfo> ComponentFields(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                if (!EngineSerialization.IsEngineType(t))
                {
                    foreach (FieldInfo field in t.GetFields(flags))
                    {
                        if (Array.IndexOf(EngineSerialization.SerializedFields(t), field) >= 0)
                        {
                            yield return field;
                        }
                    }
                }
                else
                {
                    foreach (FieldInfo field in t.GetFields(flags))
                    {
                        if (!field.IsInitOnly && !field.IsLiteral)
                        {
                            yield return field;
                        }
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Object engineObject = value as Object;
            if ((object)engineObject != null)
            {
                object mapped;
                return map.TryGetValue(engineObject, out mapped) ? mapped : engineObject;
            }
            Type type = value.GetType();
            if (type.IsValueType || type == typeof(string))
            {
                return value;
            }
            if (depth >= MaxClassDepth)
            {
                return Skip;
            }
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    object element = CopyValue(source.GetValue(i), map, depth + 1);
                    copy.SetValue(ReferenceEquals(element, Skip) ? null : element, i);
                }
                return copy;
            }
            if (EngineSerialization.IsList(type))
            {
                IList source = (IList)value;
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in source)
                {
                    object element = CopyValue(item, map, depth + 1);
                    copy.Add(ReferenceEquals(element, Skip) ? null : element);
                }
                return copy;
            }
            if (EngineSerialization.IsSerializableClass(type))
            {
                object copy = EngineSerialization.NewInstance(type);
                foreach (FieldInfo field in EngineSerialization.SerializedFields(type))
                {
                    object fieldValue = CopyValue(field.GetValue(value), map, depth + 1);
                    if (!ReferenceEquals(fieldValue, Skip))
                    {
                        field.SetValue(copy, fieldValue);
                    }
                }
                return copy;
            }
            return Skip;
        }
    }
}
