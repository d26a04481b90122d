// Stand-in for the Unity engine: renderers, camera, particles and gizmos that keep their settings and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public int sortingOrder { get; set; }
        [field: SerializeField] public string sortingLayerName { get; set; } = "Default";
        Material material_;

        // Each renderer gets its own material the first time it is asked for, as in Unity.
        public Material material
        {
            get => material_ ?? (material_ = new Material());
            set => material_ = value;
        }

        // A clone gets its own copy of the material.
        protected internal override void OnStandInAdded()
        {
            if (material_ != null)
            {
                material_ = new Material { name = material_.name, color = material_.color };
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public bool flipX { get; set; }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> positions = new List<Vector3>();

        public int positionCount
        {
            get => positions.Count;
            set
            {
                while (positions.Count < value)
                {
                    positions.Add(Vector3.zero);
                }
                positions.RemoveRange(value, positions.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];

        public void SetPositions(Vector3[] newPositions)
        {
            for (int i = 0; i < newPositions.Length && i < positions.Count; i++)
            {
                positions[i] = newPositions[i];
            }
        }

        // Drops the points that lie within tolerance of the simplified line (Ramer-Douglas-Peucker).
        public void Simplify(float tolerance)
        {
            if (positions.Count < 3)
            {
                return;
            }
            bool[] keep = new bool[positions.Count];
            keep[0] = keep[positions.Count - 1] = true;
            Mark(0, positions.Count - 1, tolerance, keep);
            List<Vector3> kept = new List<Vector3>();
            for (int i = 0; i < positions.Count; i++)
            {
                if (keep[i])
                {
                    kept.Add(positions[i]);
                }
            }
            positions = kept;
        }

        void Mark(int first, int last, float tolerance, bool[] keep)
        {
            float worst = 0;
            int index = -1;
            for (int i = first + 1; i < last; i++)
            {
                float d = DistanceToSegment(positions[i], positions[first], positions[last]);
                if (d > worst)
                {
                    worst = d;
                    index = i;
                }
            }
            if (index >= 0 && worst > tolerance)
            {
                keep[index] = true;
                Mark(first, index, tolerance, keep);
                Mark(index, last, tolerance, keep);
            }
        }

        static float DistanceToSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a, ap = p - a;
            float len = ab.x * ab.x + ab.y * ab.y + ab.z * ab.z;
            float t = len > 0 ? Math.Clamp((ap.x * ab.x + ap.y * ab.y + ap.z * ab.z) / len, 0, 1) : 0;
            return Vector3.Distance(p, a + ab * t);
        }
    }

    public class Camera : Behaviour
    {
        [field: SerializeField] public float orthographicSize { get; set; } = 5;
        // Screen size in pixels (settable by the host).
        public int pixelWidth { get; set; } = 1920;
        public int pixelHeight { get; set; } = 1080;

        // The enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in World.Live<Camera>())
                {
                    if (c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        // Orthographic, unrotated: screen pixels to world units around the camera's position.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float unit = 2f * orthographicSize / pixelHeight;
            return new Vector3(c.x + (position.x - pixelWidth * 0.5f) * unit, c.y + (position.y - pixelHeight * 0.5f) * unit, c.z + position.z);
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] bool emissionEnabled = true;
        [SerializeField] float emissionRate = 10;
        [SerializeField] float duration = 5;
        bool playing;

        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);
        public bool isPlaying => playing;

        /// <summary>
        /// Play and Stop only flip the isPlaying flag in this stub, and no particles are emitted or
        /// simulated, unlike Unity, where Play starts emitting particles.
        /// </summary>
        public void Play() => playing = true;
        public void Stop() => playing = false;

        // Module handles: setting a property on a copy changes the system, as in Unity.
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) => this.system = system;

            public bool enabled
            {
                get => system.emissionEnabled;
                set => system.emissionEnabled = value;
            }

            public MinMaxCurve rateOverTime
            {
                get => system.emissionRate;
                // Only the constant is kept in this stub, whereas Unity's MinMaxCurve can also
                // hold curves and random ranges between two constants.
                set => system.emissionRate = value.constant;
            }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) => this.system = system;

            public float duration
            {
                get => system.duration;
                // The stub changes duration even while the system plays, whereas Unity reports an
                // error and keeps the old value until the system has stopped.
                set => system.duration = value;
            }
        }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) => this.constant = constant;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        /// <summary>
        /// The stub draws nothing, whereas Unity draws a wire sphere in Gizmos.color in the Scene
        /// view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
