// Stand-in for the Unity engine: Animator with states the host registers (name, length), no clips are played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public struct AnimatorStateInfo
    {
        internal string name;

        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }

        public bool IsName(string name) => name == this.name || name == "Base Layer." + this.name;
    }

    // Unity's legacy animation component; the game only names the type.
    public class Animation : Behaviour
    {
    }

    public class Animator : Behaviour
    {
        [Serializable]
        class State
        {
            public string name;
            public float length;
            public Vector3 rootMotion;
            public GameObject activates;
        }

        [SerializeField] List<State> states = new List<State>();
        [field: SerializeField] public bool applyRootMotion { get; set; }
        public float speed { get; set; } = 1;
        public Vector3 deltaPosition { get; private set; }
        public Quaternion deltaRotation { get; private set; } = Quaternion.identity;

        string current;
        float time;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        // Host call: registers a state; the first one is the default state. rootMotion is the
        // animated motion per second that deltaPosition reports while the state plays; activates is an
        // object the state's clip keeps active while it plays (as an attack clip shows its hitbox).
        public void AddState(string name, float length, Vector3 rootMotion = default, GameObject activates = null)
        {
            states.RemoveAll(s => s.name == name);
            states.Add(new State { name = name, length = length, rootMotion = rootMotion, activates = activates });
        }

        State Current => states.Find(x => x.name == current) ?? (states.Count > 0 ? states[0] : null);

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            State s = states.Find(x => x.name == stateName || "Base Layer." + x.name == stateName);
            if (s == null)
            {
                Debug.Log("Animator.GotoState: State could not be found: " + stateName);
                return;
            }
            if (!float.IsNegativeInfinity(normalizedTime))
            {
                time = normalizedTime * s.length;
            }
            else if (s != Current)
            {
                time = 0;
            }
            current = s.name;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1,
            float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
        {
            Play(stateName, layer, normalizedTimeOffset);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            State s = Current;
            if (s == null)
            {
                return new AnimatorStateInfo { name = "" };
            }
            return new AnimatorStateInfo { name = s.name, length = s.length, normalizedTime = s.length > 0 ? time / s.length : 0 };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            State s = Current;
            if (s == null)
            {
                return new AnimatorClipInfo[0];
            }
            return new[] { new AnimatorClipInfo { clip = new AnimationClip { name = s.name, length = s.length }, weight = 1 } };
        }

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) => bools[name] = true;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;

        // Frame loop (after Update): advances every enabled animator and sends OnAnimatorMove.
        public static void UpdateAll(float dt)
        {
            foreach (Animator a in World.Live<Animator>())
            {
                float step = dt * a.speed;
                State s = a.Current;
                a.time += step;
                a.deltaPosition = s != null ? s.rootMotion * step : Vector3.zero;
                a.deltaRotation = Quaternion.identity;
                // An object is shown while the current state shows it, whichever other states show it too.
                foreach (State other in a.states)
                {
                    bool shown = s != null && s.activates == other.activates;
                    if (other.activates != null && other.activates.activeSelf != shown)
                    {
                        other.activates.SetActive(shown);
                    }
                }
                Messages.Send(a.gameObject, "OnAnimatorMove");
            }
        }
    }
}
