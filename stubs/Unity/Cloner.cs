// Stand-in for the Unity engine's Object.Instantiate: deep copy of a GameObject hierarchy with the field values Unity would serialize.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies names, active flags, transforms and components. Components are created with Activator (field
    /// initializers run) and get the values of the fields Unity serializes: public or [SerializeField], not
    /// static/const/readonly/[NonSerialized], of a serializable type (primitives, strings, enums, Object
    /// references, [Serializable] structs and classes, 1-D arrays and List&lt;T&gt; of those). Object references
    /// into the copied hierarchy point to the copy's counterparts; others (assets, outside objects) are shared.
    /// Collections and [Serializable] values are deep-copied with the same rule.
    /// </summary>
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> plainCache = new Dictionary<Type, bool>();

        internal static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneNode(source, map);
            root.activeSelfFlag = false; // unborn until the end: activation below runs Awake/OnEnable
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from) CopyFields(from, pair.Value, map);
            root.SetActive(source.activeSelfFlag);
            return original is Component c ? map[c] : root;
        }

        private static GameObject CloneNode(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { activeSelfFlag = src.activeSelfFlag };
            if (src.transform is RectTransform) go.UseRectTransform();
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in src.children)
            {
                var cc = CloneNode(child, map);
                cc.parentGo = go;
                go.children.Add(cc);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, CloneValue(f.GetValue(from), map, 0));
        }

        private static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(flags))
                    if (!f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        && IsSerializable(f.FieldType, false))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        private static bool IsSerializable(Type t, bool inCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return !inCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), true);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return !inCollection && IsSerializable(t.GetGenericArguments()[0], true);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsPointer || t.IsGenericTypeDefinition) return false;
            if (t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."))) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>A struct whose every field is serialized and is a primitive, enum or such a struct: copied as is.</summary>
        private static bool IsPlain(Type t)
        {
            if (plainCache.TryGetValue(t, out var plain)) return plain;
            plainCache[t] = false; // guards recursion
            var all = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var serialized = Fields(t);
            plain = all.Length == serialized.Length;
            foreach (var f in all)
            {
                var ft = f.FieldType;
                if (!(ft.IsPrimitive || ft.IsEnum || (ft.IsValueType && IsPlain(ft)))) plain = false;
            }
            return plainCache[t] = plain;
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy here. Unity cannot store null in a field of a
            // [Serializable] class, so its copy gets a new default instance there.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            // The copy is built from the value's runtime type, so a derived object in a field
            // declared as its base stays derived, with all its fields. Unity serializes such a
            // field by its declared type, so its copy holds a base-type instance.
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (depth > 10) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list) copy.Add(CloneValue(item, map, depth + 1));
                return copy;
            }
            if (t.IsValueType && IsPlain(t)) return value;
            object result;
            if (t.IsValueType) result = Activator.CreateInstance(t);
            else
            {
                try { result = Activator.CreateInstance(t, true); }
                catch (MissingMethodException) { result = RuntimeHelpers.GetUninitializedObject(t); }
            }
            foreach (var f in Fields(t)) f.SetValue(result, CloneValue(f.GetValue(value), map, depth + 1));
            return result;
        }
    }
}
