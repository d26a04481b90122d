// Stand-in for the Unity engine (part 1, core): scenes registered by the host, SceneManager and AsyncOperation.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Scene loading: progress stays at 0.9 while allowSceneActivation is false; the load happens at the end of a frame.
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;

        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress reads 0.9 from the start in this stub, with no loading steps; Unity's value
        /// climbs from 0 toward 0.9 while the scene loads.
        /// </summary>
        public float progress { get; internal set; } = 0.9f;
        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            isDone = true;
            progress = 1f;
        }
    }

    internal static class Scenes
    {
        internal sealed class Entry
        {
            internal string name;
            internal int buildIndex;
            internal Action build;
        }

        internal static readonly List<Entry> registered = new List<Entry>();
        internal static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
        internal static Entry active;
        internal static Entry pending;

        internal static Entry Get(string name) => registered.Find(e => e.name == name);
        internal static Entry Get(int index) => registered.Find(e => e.buildIndex == index);

        internal static void Request(Entry e, string asked)
        {
            if (e == null)
            {
                Debug.LogError("Scene '" + asked + "' couldn't be loaded because it has not been registered");
            }
            else if (World.inFrame)
            {
                pending = e;
            }
            else
            {
                Load(e);
            }
        }

        // Destroys every scene object not kept by DontDestroyOnLoad, then builds the scene with messages held back.
        internal static void Load(Entry e)
        {
            World.Unload(false);
            active = e;
            World.Build(e.build ?? (() => { }));
        }

        internal static void EndOfFrame()
        {
            foreach (AsyncOperation op in asyncLoads.ToArray())
            {
                if (op.allowSceneActivation)
                {
                    asyncLoads.Remove(op);
                    Entry e = Get(op.sceneName);
                    if (e != null)
                    {
                        Load(e);
                    }
                    op.Complete();
                    pending = null;
                    return;
                }
            }
            if (pending != null)
            {
                Entry e = pending;
                pending = null;
                Load(e);
            }
        }

        internal static void Clear()
        {
            registered.Clear();
            asyncLoads.Clear();
            active = null;
            pending = null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// isLoaded is true here for every Scene value outside an unload, even the one with index -1
    /// that GetActiveScene gives before any load; in Unity an invalid scene is not loaded.
    /// </summary>
    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
        // False while World.Unload takes the scene down (scene change or quit).
        public bool isLoaded => !World.unloading;
    }

    public static class SceneManager
    {
        // Before any scene is loaded the active scene has an empty name and index -1.
        public static Scene GetActiveScene() => Scenes.active == null ? new Scene("", -1) : new Scene(Scenes.active.name, Scenes.active.buildIndex);

        public static void LoadScene(string sceneName) => Scenes.Request(Scenes.Get(sceneName), sceneName);
        public static void LoadScene(int sceneBuildIndex) => Scenes.Request(Scenes.Get(sceneBuildIndex), "#" + sceneBuildIndex);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (Scenes.Get(sceneName) == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered");
                return null;
            }
            var op = new AsyncOperation { sceneName = sceneName };
            Scenes.asyncLoads.Add(op);
            return op;
        }
    }
}
