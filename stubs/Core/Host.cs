// Stand-in for the Unity engine (part 1, core): the host's calls (frames, input, scenes, assets, reset) and the frame loop.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        // Length of one frame in unscaled seconds; one FixedUpdate runs per frame while timeScale > 0.
        public static float DeltaTime = 0.02f;

        // When true, exceptions thrown by game code are kept here and the frame goes on (as Unity logs them);
        // when false (the default) they are thrown to the caller.
        public static bool CatchExceptions;
        public static readonly List<Exception> Exceptions = new List<Exception>();
        static bool quitPending;

        public static Vector3 MousePosition
        {
            get => Input.mousePosition;
            set => Input.mousePosition = value;
        }

        public static void Reset()
        {
            World.Clear();
            Coroutines.Clear();
            Scenes.Clear();
            Resources.assets.Clear();
            PlayerPrefs.DeleteAll();
            Input.Reset();
            Time.Reset();
            Application.Reset();
            Random.InitState(1);
            Debug.Errors.Clear();
            Exceptions.Clear();
            CatchExceptions = false;
            quitPending = false;
            DeltaTime = 0.02f;
            Physics2D.ResetWorld();
            PartTwoStatics.Reset();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !Application.HasQuit; i++)
            {
                Frame();
            }
        }

        public static void StepSeconds(float seconds) => Step((int)Math.Ceiling(seconds / DeltaTime - 1e-4));

        static void Frame()
        {
            World.inFrame = true;
            try
            {
                Time.frameCount++;
                Time.unscaledFrameDelta = DeltaTime;
                Time.frameDelta = DeltaTime * Time.timeScale;
                Time.timeD += Time.frameDelta;
                Time.unscaledTimeD += DeltaTime;
                Input.NewFrame();
                World.RunStarts();
                if (Time.timeScale > 0)
                {
                    Time.fixedTimeD += Time.fixedDeltaTime;
                    Time.inFixed = true;
                    try
                    {
                        World.Broadcast("FixedUpdate");
                        Physics2D.Simulate(Time.fixedDeltaTime);
                        Coroutines.ResumeFixed();
                    }
                    finally
                    {
                        Time.inFixed = false;
                    }
                }
                World.Broadcast("Update");
                Coroutines.ResumeUpdate();
                Animator.UpdateAll(Time.deltaTime);
                World.Broadcast("LateUpdate");
                Coroutines.ResumeEndOfFrame();
                World.ProcessDestroyQueue();
                Scenes.EndOfFrame();
            }
            finally
            {
                World.inFrame = false;
            }
            if (quitPending)
            {
                quitPending = false;
                Quit();
            }
        }

        public static void SetAxis(string name, float value) => Input.axes[name] = value;
        public static void SetButton(string name, bool held) => Input.buttons[name] = held;
        public static void SetKey(string name, bool held) => Input.keys[name] = held;
        public static void SetMouseButton(int button, bool held) => Input.mouse[button] = held;

        // A build index of -1 takes the next index in registration order.
        public static void RegisterScene(string name, Action build, int buildIndex = -1)
        {
            Scenes.registered.RemoveAll(e => e.name == name);
            Scenes.registered.Add(new Scenes.Entry { name = name, build = build, buildIndex = buildIndex >= 0 ? buildIndex : Scenes.registered.Count });
        }

        // Loads at once (for tests), whatever the frame state.
        public static void LoadScene(string name)
        {
            Scenes.Entry e = Scenes.Get(name);
            if (e == null)
            {
                throw new ArgumentException("Scene not registered: " + name);
            }
            Scenes.Load(e);
        }

        // A new asset GameObject for Resources.Load; it and what is put under it get no messages. The optional
        // build runs with messages held back; objects it makes that end up outside the prefab are woken after it.
        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            GameObject prefab = null;
            World.Build(() =>
            {
                prefab = new GameObject(name);
                prefab.assetRoot = true;
                build?.Invoke(prefab);
            });
            Resources.assets[name] = prefab;
            return prefab;
        }

        public static void RegisterAsset(string name, Object asset) => Resources.assets[name] = asset;

        public static void Build(Action build) => World.Build(build);

        // OnApplicationQuit to every live behaviour, then the world is taken down with OnDisable/OnDestroy.
        public static void Quit()
        {
            if (World.inFrame)
            {
                quitPending = true;
                return;
            }
            if (Application.HasQuit)
            {
                return;
            }
            Application.HasQuit = true;
            foreach (MonoBehaviour mb in World.behaviours.ToArray())
            {
                if (mb.awoken && !mb.destroyed)
                {
                    Messages.Call(mb, "OnApplicationQuit");
                }
            }
            World.Unload(true);
        }

        internal static void Fail(Exception e)
        {
            if (CatchExceptions)
            {
                Exceptions.Add(e);
                Debug.LogError(e);
            }
            else
            {
                ExceptionDispatchInfo.Capture(e).Throw();
            }
        }
    }
}
