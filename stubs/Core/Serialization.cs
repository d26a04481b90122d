// Stand-in for the Unity engine (part 1, core): serialized defaults on AddComponent and Instantiate cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> serializedCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> copiedCache = new Dictionary<Type, FieldInfo[]>();

        // Fields Unity's serializer keeps: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.
        static FieldInfo[] SerializedFields(Type type)
        {
            if (serializedCache.TryGetValue(type, out FieldInfo[] fields))
            {
                return fields;
            }
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, 0))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            serializedCache[type] = fields;
            return fields;
        }

        static bool IsSerializable(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return depth == 0 && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), 1);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return depth == 0 && IsSerializable(t.GetGenericArguments()[0], 1);
            }
            if (t.IsValueType && t.Assembly == engine)
            {
                return true;
            }
            return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static bool IsPlainClass(Type t) => !t.IsValueType && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
            && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        static object New(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        // What Unity's serializer gives a new component: strings "", empty arrays and lists, new [Serializable] class instances.
        internal static void FillDefaults(Component c)
        {
            if (c.GetType().Assembly != engine)
            {
                Fill(c, 0);
            }
        }

        static void Fill(object target, int depth)
        {
            // Filling stops after seven nested levels in this stub, while Unity's serializer
            // allows up to ten.
            if (depth > 7)
            {
                return;
            }
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == engine && target is Object)
                {
                    continue;
                }
                object v = f.GetValue(target);
                Type t = f.FieldType;
                if (v == null)
                {
                    if (t == typeof(string))
                    {
                        v = "";
                    }
                    else if (t.IsArray)
                    {
                        v = Array.CreateInstance(t.GetElementType(), 0);
                    }
                    else if (typeof(Object).IsAssignableFrom(t))
                    {
                        continue;
                    }
                    else if (depth < 7)
                    {
                        v = New(t);
                    }
                    f.SetValue(target, v);
                }
                if (v is Array arr && IsPlainClass(t.GetElementType()))
                {
                    for (int i = 0; i < arr.Length; i++)
                    {
                        if (arr.GetValue(i) == null)
                        {
                            arr.SetValue(New(t.GetElementType()), i);
                        }
                        Fill(arr.GetValue(i), depth + 1);
                    }
                }
                else if (v is IList list && !(v is Array) && IsPlainClass(t.GetGenericArguments()[0]))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        list[i] ??= New(t.GetGenericArguments()[0]);
                        Fill(list[i], depth + 1);
                    }
                }
                else if (v != null && IsPlainClass(t) && t.Assembly != engine)
                {
                    Fill(v, depth + 1);
                }
                else if (v != null && t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Assembly != engine)
                {
                    Fill(v, depth + 1);
                    f.SetValue(target, v);
                }
            }
        }

        // Fields copied into a clone: for the engine's own types every field (declared below the core base classes),
        // for the game's types the serialized ones.
        static FieldInfo[] CopiedFields(Type type)
        {
            if (copiedCache.TryGetValue(type, out FieldInfo[] fields))
            {
                return fields;
            }
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if (t.Assembly == engine || SerializedFields(type).Contains(f))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            copiedCache[type] = fields;
            return fields;
        }

        static object Copy(object v, Dictionary<Object, Object> map, bool all, int depth)
        {
            // A null string, array, list or [Serializable] class value stays null in the clone in
            // this stub, while Unity's serializer gives the clone an empty string, an empty array
            // or list, or a new instance.
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || v is Delegate)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (depth > 7)
            {
                return v;
            }
            if (v is Array arr)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    copy.SetValue(Copy(arr.GetValue(i), map, all, depth + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.Namespace == "System.Collections.Generic")
            {
                var def = t.GetGenericTypeDefinition();
                if (def == typeof(List<>) || def == typeof(HashSet<>) || def == typeof(Queue<>))
                {
                    object copy = Activator.CreateInstance(t);
                    MethodInfo add = t.GetMethod(def == typeof(Queue<>) ? "Enqueue" : "Add");
                    foreach (object item in (IEnumerable)v)
                    {
                        add.Invoke(copy, new[] { Copy(item, map, all, depth + 1) });
                    }
                    return copy;
                }
                if (def == typeof(Dictionary<,>))
                {
                    var copy = (IDictionary)Activator.CreateInstance(t);
                    foreach (DictionaryEntry e in (IDictionary)v)
                    {
                        copy[Copy(e.Key, map, all, depth + 1)] = Copy(e.Value, map, all, depth + 1);
                    }
                    return copy;
                }
                return v;
            }
            if (t.Assembly == engine)
            {
                if (t.IsValueType)
                {
                    return v;
                }
                if (v is AnimationCurve curve)
                {
                    return new AnimationCurve(curve.keys);
                }
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, copy, AllFields(t), map, true, depth + 1);
                return copy;
            }
            if (t.Namespace != null && t.Namespace.StartsWith("System"))
            {
                return v;
            }
            if (t.IsValueType)
            {
                object boxed = v;
                CopyFields(v, boxed, AllFields(t), map, all, depth + 1);
                return boxed;
            }
            object inst = New(t);
            CopyFields(v, inst, SerializedFields(t), map, all, depth + 1);
            return inst;
        }

        static FieldInfo[] AllFields(Type type)
        {
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                list.AddRange(t.GetFields(InstanceFields));
            }
            return list.ToArray();
        }

        static void CopyFields(object src, object dst, FieldInfo[] fields, Dictionary<Object, Object> map, bool all, int depth)
        {
            foreach (FieldInfo f in fields)
            {
                f.SetValue(dst, Copy(f.GetValue(src), map, all, depth));
            }
        }

        // Clones the object with its children and components; references into the cloned hierarchy point at the clones.
        internal static GameObject CloneHierarchy(GameObject original, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var clone = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            clone.tag = original.tag;
            clone.layer = original.layer;
            clone.activeSelfField = original.activeSelfField;
            clone.transform.CopyLocal(original.transform);
            map[original] = clone;
            map[original.transform] = clone.transform;
            foreach (Component c in original.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = clone;
                clone.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childClone = CloneHierarchy(child.go, map, pairs);
                childClone.transform.parentField = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                object copy = New(original.GetType());
                // Every instance field but the id is copied here, private non-serialized ones
                // included, while Unity clones such an object through its serialized fields only.
                CopyFields(original, copy, AllFields(original.GetType()).Where(f => f.Name != "instanceId").ToArray(), new Dictionary<Object, Object>(), true, 0);
                var result = (Object)copy;
                result.name = original.name + "(Clone)";
                return result;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            GameObject clone = null;
            World.hold++;
            try
            {
                clone = CloneHierarchy(source, map, pairs);
                clone.name = source.name + "(Clone)";
                foreach (var (src, dst) in pairs)
                {
                    CopyFields(src, dst, CopiedFields(src.GetType()), map, false, 0);
                    if (src is Behaviour b)
                    {
                        ((Behaviour)dst).enabledField = b.enabledField;
                    }
                }
                if (parent != null)
                {
                    clone.transform.SetParent(parent, worldStays);
                }
                else if (position == null)
                {
                    clone.transform.position = source.transform.position;
                    clone.transform.rotation = source.transform.rotation;
                }
                if (position != null)
                {
                    clone.transform.position = position.Value;
                    clone.transform.rotation = rotation.Value;
                }
                foreach (var (_, dst) in pairs)
                {
                    dst.OnStandInAdded();
                }
                foreach (var (_, dst) in pairs)
                {
                    World.Added(dst);
                }
            }
            finally
            {
                World.hold--;
            }
            // Only the clone wakes now (inside a held build it waits with the rest).
            if (World.hold == 0)
            {
                foreach (var (_, dst) in pairs)
                {
                    if (dst is MonoBehaviour mb && World.pendingAwake.Remove(mb))
                    {
                        World.TryAwake(mb);
                    }
                }
            }
            return original is Component comp ? map[comp] : clone;
        }
    }

    public partial class Object
    {
        public static Object Instantiate(Object original) => Serialization.Instantiate(original, null, true, null, null);
        public static Object Instantiate(Object original, Transform parent) => Serialization.Instantiate(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Serialization.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Serialization.Instantiate(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Serialization.Instantiate(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);
    }
}
