// Stand-in for the Unity engine (part 1, core): the object world, message dispatch and the object life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
        internal static readonly List<(Object obj, double time)> destroyQueue = new List<(Object, double)>();
        internal static int hold;
        internal static bool inFrame;
        // True while Unload takes the scene down: the scene of its objects then reports isLoaded false.
        internal static bool unloading;

        // Components of type T on scene objects that are active in the hierarchy (Behaviours: also enabled). A snapshot.
        internal static IEnumerable<T> Live<T>() where T : Component
        {
            var list = new List<T>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || go.IsAsset || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is T t && !c.destroyed && (!(c is Behaviour b) || b.enabledField))
                    {
                        list.Add(t);
                    }
                }
            }
            return list;
        }

        internal static bool IsLive(GameObject go) => go != null && !go.destroyed && !go.IsAsset && go.activeInHierarchy;

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (hold > 0)
                {
                    pendingAwake.Add(mb);
                }
                else
                {
                    TryAwake(mb);
                }
            }
        }

        // Runs a builder with messages held back, then Awake/OnEnable for what it made (as a scene load does).
        internal static void Build(Action build)
        {
            hold++;
            try
            {
                build();
            }
            finally
            {
                hold--;
            }
            Flush();
        }

        internal static void Flush()
        {
            while (hold == 0 && pendingAwake.Count > 0)
            {
                MonoBehaviour mb = pendingAwake[0];
                pendingAwake.RemoveAt(0);
                TryAwake(mb);
            }
        }

        internal static void TryAwake(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed || !IsLive(mb.go))
            {
                return;
            }
            mb.awoken = true;
            Messages.Call(mb, "Awake");
            TryEnable(mb);
        }

        internal static void TryEnable(MonoBehaviour mb)
        {
            if (!mb.awoken || mb.onEnabled || !mb.enabledField || mb.destroyed || !IsLive(mb.go))
            {
                return;
            }
            mb.onEnabled = true;
            if (!mb.started && !unstarted.Contains(mb))
            {
                unstarted.Add(mb);
            }
            Messages.Call(mb, "OnEnable");
        }

        internal static void TryDisable(MonoBehaviour mb)
        {
            if (!mb.onEnabled)
            {
                return;
            }
            mb.onEnabled = false;
            Messages.Call(mb, "OnDisable");
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfField == value || go.destroyed)
            {
                return;
            }
            bool was = go.activeInHierarchy;
            go.activeSelfField = value;
            ActivityChanged(go, was);
        }

        internal static void ActivityChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive || go.IsAsset)
            {
                return;
            }
            if (now)
            {
                Activate(go);
            }
            else
            {
                Deactivate(go);
            }
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken)
                    {
                        TryEnable(mb);
                    }
                    else if (hold > 0)
                    {
                        if (!pendingAwake.Contains(mb))
                        {
                            pendingAwake.Add(mb);
                        }
                    }
                    else
                    {
                        TryAwake(mb);
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.go.activeSelfField && go.activeInHierarchy)
                {
                    Activate(child.go);
                }
            }
        }

        // OnDisable for enabled behaviours; every coroutine of the object dies, as in Unity.
        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    TryDisable(mb);
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.go.activeSelfField)
                {
                    Deactivate(child.go);
                }
            }
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (!Object.IsNull(obj))
            {
                destroyQueue.Add((obj, Time.timeD + Math.Max(0f, t)));
            }
        }

        internal static void ProcessDestroyQueue()
        {
            foreach (var entry in destroyQueue.ToArray())
            {
                if (entry.time <= Time.timeD + 1e-5)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform t)
            {
                Debug.LogError("Can't destroy Transform component of " + t.name);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c, true);
                c.go.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (!go.IsAsset && go.activeInHierarchy)
            {
                Deactivate(go);
            }
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                    {
                        Messages.Call(mb, "OnDestroy");
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components.ToArray())
                {
                    DestroyComponent(c, false);
                }
                g.destroyed = true;
                objects.Remove(g);
            }
            go.transform.parentField?.children.Remove(go.transform);
            go.transform.parentField = null;
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                Collect(child.go, all);
            }
        }

        static void DestroyComponent(Component c, bool messages)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                if (messages)
                {
                    TryDisable(mb);
                    if (mb.awoken)
                    {
                        Messages.Call(mb, "OnDestroy");
                    }
                }
                mb.onEnabled = false;
                mb.StopAllCoroutines();
                Coroutines.CancelInvoke(mb, null);
                behaviours.Remove(mb);
                unstarted.Remove(mb);
                pendingAwake.Remove(mb);
            }
            c.OnStandInDestroy();
            c.destroyed = true;
        }

        // Start for behaviours that became enabled and active since the last frame.
        internal static void RunStarts()
        {
            foreach (MonoBehaviour mb in unstarted.ToArray())
            {
                if (mb.started || mb.destroyed)
                {
                    unstarted.Remove(mb);
                }
                else if (mb.onEnabled && IsLive(mb.go))
                {
                    mb.started = true;
                    unstarted.Remove(mb);
                    Messages.Call(mb, "Start");
                }
            }
        }

        // Sends a frame message to every started, enabled behaviour on an active scene object.
        internal static void Broadcast(string message)
        {
            var targets = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.started && mb.onEnabled && Messages.Find(mb.GetType(), message) != null)
                {
                    targets.Add(mb);
                }
            }
            foreach (MonoBehaviour mb in targets)
            {
                if (mb.onEnabled && !mb.destroyed && IsLive(mb.go))
                {
                    Messages.Call(mb, message);
                }
            }
        }

        // Destroys the scene's root objects (with messages); objects made meanwhile, e.g. in OnDestroy, go too.
        internal static void Unload(bool evenKept)
        {
            unloading = true;
            for (int pass = 0; pass < 4; pass++)
            {
                bool any = false;
                foreach (GameObject go in objects.ToArray())
                {
                    if (!go.destroyed && go.transform.parentField == null && !go.assetRoot && (evenKept || !go.dontDestroy))
                    {
                        any = true;
                        DestroyNow(go);
                    }
                }
                if (!any)
                {
                    break;
                }
            }
            unloading = false;
        }

        // Forgets the whole world without messages.
        internal static void Clear()
        {
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
                go.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            pendingAwake.Clear();
            unstarted.Clear();
            destroyQueue.Clear();
            hold = 0;
            inFrame = false;
            unloading = false;
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        // The most derived method of that name (public or private) with no parameter or one.
        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            cache[(type, name)] = found;
            return found;
        }

        // Calls the message on every enabled behaviour of that object (not its children).
        public static void Send(GameObject go, string message, object arg = null)
        {
            if (!World.IsLive(go))
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.onEnabled && mb.enabledField && !mb.destroyed && World.IsLive(go))
                {
                    Call(mb, message, arg);
                }
            }
        }

        // Calls one message on one behaviour; a returned IEnumerator runs as a coroutine (e.g. IEnumerator Start).
        internal static bool Call(MonoBehaviour mb, string message, object arg = null)
        {
            MethodInfo m = Find(mb.GetType(), message);
            if (m == null)
            {
                return false;
            }
            object result;
            try
            {
                result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Host.Fail(e.InnerException);
                return true;
            }
            // Any message that returns an IEnumerator is started as a coroutine, Update included,
            // while Unity reports an error for a coroutine Update and does not run it.
            if (result is IEnumerator routine)
            {
                mb.StartCoroutine(routine);
            }
            return true;
        }
    }
}
