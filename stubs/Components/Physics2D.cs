// Stand-in for the Unity engine: plain 2D physics (axis-aligned bodies that push each other and rest with friction,
// queries, raycasts that meet turned boxes, trigger/collision messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezePosition = 3,
        FreezeAll = 7
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject != null ? gameObject.transform : null;
        public ContactPoint2D[] contacts { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    // Axis-aligned box used by the stand-in's physics.
    internal struct Box
    {
        public float x0, y0, x1, y1;

        public Box(float x0, float y0, float x1, float y1)
        {
            this.x0 = x0;
            this.y0 = y0;
            this.x1 = x1;
            this.y1 = y1;
        }

        public float Min(int axis) => axis == 0 ? x0 : y0;
        public float Max(int axis) => axis == 0 ? x1 : y1;
        public Vector2 Center => new Vector2((x0 + x1) * 0.5f, (y0 + y1) * 0.5f);

        // Overlap with a margin: positive counts touching within it, negative asks for that much penetration.
        public bool Overlaps(Box o, float margin) =>
            x0 <= o.x1 + margin && o.x0 <= x1 + margin && y0 <= o.y1 + margin && o.y0 <= y1 + margin;
    }

    public static class Physics2D
    {
        public const int AllLayers = -1;
        internal const float Skin = 0.01f;
        internal const float Eps = 1e-4f;

        public static Vector2 gravity = new Vector2(0, -9.81f);

        static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
        static Dictionary<(Collider2D, Collider2D), Contact> contacts = new Dictionary<(Collider2D, Collider2D), Contact>();

        class Contact
        {
            public bool trigger;
            public GameObject goA, goB, bodyGoA, bodyGoB;
            public Rigidbody2D bodyA, bodyB;
        }

        public static void ResetWorld()
        {
            gravity = new Vector2(0, -9.81f);
            ignored.Clear();
            contacts.Clear();
        }

        static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) =>
            a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore)
            {
                ignored.Add(Key(collider1, collider2));
            }
            else
            {
                ignored.Remove(Key(collider1, collider2));
            }
        }

        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2) => ignored.Count > 0 && ignored.Contains(Key(collider1, collider2));

        // Enabled colliders on live scene objects with their bodies, leaving out those whose body is not simulated.
        internal static List<(Collider2D collider, Rigidbody2D body)> LiveColliders()
        {
            var list = new List<(Collider2D, Rigidbody2D)>();
            foreach (Collider2D c in World.Live<Collider2D>())
            {
                Rigidbody2D rb = c.attachedRigidbody;
                if (rb == null || rb.simulated)
                {
                    list.Add((c, rb));
                }
            }
            return list;
        }

        static List<Collider2D> Query(int layerMask)
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach ((Collider2D c, Rigidbody2D _) in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        // Frame loop (after FixedUpdate): moves the bodies, then sends the trigger and collision messages.
        public static void Simulate(float dt)
        {
            List<(Collider2D collider, Rigidbody2D body)> shapes = LiveColliders();
            List<Rigidbody2D> bodies = new List<Rigidbody2D>(World.Live<Rigidbody2D>()).FindAll(b => b.simulated);
            // Kinematic and static bodies move first; then they stand still as solids for the dynamic ones.
            foreach (Rigidbody2D rb in bodies.FindAll(b => b.bodyType != RigidbodyType2D.Dynamic))
            {
                rb.Step(dt, null);
            }
            var solids = new List<(Collider2D, Box)>();
            foreach ((Collider2D c, Rigidbody2D rb) in shapes)
            {
                if (!c.isTrigger && (rb == null || rb.bodyType != RigidbodyType2D.Dynamic))
                {
                    solids.Add((c, c.Box()));
                }
            }
            // The dynamic bodies' solid colliders: each body is stopped by or pushes the others' (Rigidbody2D.MoveAxis).
            List<(Collider2D collider, Rigidbody2D body)> moving =
                shapes.FindAll(s => !s.collider.isTrigger && s.body != null && s.body.bodyType == RigidbodyType2D.Dynamic);
            foreach (Rigidbody2D rb in bodies.FindAll(b => b.bodyType == RigidbodyType2D.Dynamic))
            {
                rb.Step(dt, solids, moving);
            }
            UpdateContacts(shapes);
        }

        static void UpdateContacts(List<(Collider2D collider, Rigidbody2D body)> shapes)
        {
            Box[] boxes = shapes.ConvertAll(s => s.collider.Box()).ToArray();
            Dictionary<(Collider2D, Collider2D), Contact> now = new Dictionary<(Collider2D, Collider2D), Contact>();
            // Pairs with a body on at least one side, not two colliders of the same body.
            for (int i = 0; i < shapes.Count; i++)
            {
                Rigidbody2D bi = shapes[i].body;
                if (ReferenceEquals(bi, null))
                {
                    continue;
                }
                for (int j = 0; j < shapes.Count; j++)
                {
                    Rigidbody2D bj = shapes[j].body;
                    if (ReferenceEquals(bi, bj) || (!ReferenceEquals(bj, null) && j < i))
                    {
                        continue;
                    }
                    Collider2D a = shapes[i].collider, b = shapes[j].collider;
                    // Collision messages go to every overlapping pair with a body on one side,
                    // kinematic bodies included; in Unity a kinematic body gets no collision
                    // callbacks from static or other kinematic colliders unless
                    // useFullKinematicContacts is on.
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!boxes[i].Overlaps(boxes[j], trigger ? -Eps : Skin) || GetIgnoreCollision(a, b))
                    {
                        continue;
                    }
                    (Collider2D, Collider2D) key = Key(a, b);
                    bool aFirst = ReferenceEquals(key.Item1, a);
                    Rigidbody2D ra = aFirst ? bi : bj, rb = aFirst ? bj : bi;
                    now[key] = new Contact
                    {
                        trigger = trigger,
                        goA = key.Item1.gameObject,
                        goB = key.Item2.gameObject,
                        bodyA = ra,
                        bodyB = rb,
                        bodyGoA = ra != null ? ra.gameObject : null,
                        bodyGoB = rb != null ? rb.gameObject : null
                    };
                }
            }

            Dictionary<(Collider2D, Collider2D), Contact> before = contacts;
            contacts = now;
            foreach (KeyValuePair<(Collider2D, Collider2D), Contact> pair in before)
            {
                if (!now.TryGetValue(pair.Key, out Contact c) || c.trigger != pair.Value.trigger)
                {
                    Notify(pair.Key, pair.Value, "Exit");
                }
            }
            foreach (KeyValuePair<(Collider2D, Collider2D), Contact> pair in now)
            {
                bool stay = before.TryGetValue(pair.Key, out Contact c) && c.trigger == pair.Value.trigger;
                Notify(pair.Key, pair.Value, stay ? "Stay" : "Enter");
            }
        }

        static void Notify((Collider2D, Collider2D) key, Contact c, string phase)
        {
            Collider2D a = key.Item1, b = key.Item2;
            bool exit = phase == "Exit";
            if (c.trigger)
            {
                SendBoth(c.goA, c.bodyGoA, "OnTrigger" + phase + "2D", b);
                SendBoth(c.goB, c.bodyGoB, "OnTrigger" + phase + "2D", a);
            }
            else
            {
                SendBoth(c.goA, c.bodyGoA, "OnCollision" + phase + "2D", MakeCollision(a, c.bodyA, b, c.bodyB, c.goB, c.bodyGoB, exit));
                SendBoth(c.goB, c.bodyGoB, "OnCollision" + phase + "2D", MakeCollision(b, c.bodyB, a, c.bodyA, c.goA, c.bodyGoA, exit));
            }
        }

        static void SendBoth(GameObject go, GameObject bodyGo, string message, object arg)
        {
            if (go != null)
            {
                Messages.Send(go, message, arg);
            }
            if (bodyGo != null && !ReferenceEquals(bodyGo, go))
            {
                Messages.Send(bodyGo, message, arg);
            }
        }

        // The collision as the receiver (self) sees it: the normal points from the other collider to it.
        static Collision2D MakeCollision(Collider2D self, Rigidbody2D selfBody, Collider2D other, Rigidbody2D otherBody,
            GameObject otherGo, GameObject otherBodyGo, bool exit)
        {
            Collision2D col = new Collision2D
            {
                collider = other,
                rigidbody = otherBody,
                gameObject = otherBodyGo != null ? otherBodyGo : otherGo,
                contacts = new ContactPoint2D[0]
            };
            Vector2 selfV = selfBody != null ? selfBody.lastVelocity : Vector2.zero;
            Vector2 otherV = otherBody != null ? otherBody.lastVelocity : Vector2.zero;
            col.relativeVelocity = new Vector2(otherV.x - selfV.x, otherV.y - selfV.y);
            if (exit || self == null || other == null)
            {
                return col;
            }

            Box s = self.Box(), o = other.Box();
            float ox = Math.Min(s.x1, o.x1) - Math.Max(s.x0, o.x0);
            float oy = Math.Min(s.y1, o.y1) - Math.Max(s.y0, o.y0);
            Vector2 point = new Vector2((Math.Max(s.x0, o.x0) + Math.Min(s.x1, o.x1)) * 0.5f, (Math.Max(s.y0, o.y0) + Math.Min(s.y1, o.y1)) * 0.5f);
            Vector2 sc = s.Center, oc = o.Center;
            Vector2 normal = oy <= ox
                ? new Vector2(0, sc.y >= oc.y ? 1 : -1)
                : new Vector2(sc.x >= oc.x ? 1 : -1, 0);
            // A single contact at the centre of the two bounds' overlap, its normal along the axis
            // of shallower overlap; Unity reports the points of the real contact manifold (often
            // two for box against box) with the true surface normal.
            col.contacts = new[] { new ContactPoint2D { point = point, normal = normal } };
            return col;
        }

        static bool CircleHits(Box b, Vector2 p, float r)
        {
            float dx = Math.Max(b.x0 - p.x, Math.Max(0, p.x - b.x1));
            float dy = Math.Max(b.y0 - p.y, Math.Max(0, p.y - b.y1));
            return dx * dx + dy * dy <= r * r;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = AllLayers)
        {
            // Each collider is tested by its axis-aligned bounds, so a circle near the corner of a
            // circle collider or of a turned box can count as overlapping where Unity, which tests
            // the real shape, finds nothing.
            return Query(layerMask).FindAll(c => CircleHits(c.Box(), point, radius)).ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = AllLayers)
        {
            Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
            return all.Length > 0 ? all[0] : null;
        }

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = AllLayers)
        {
            Box area = new Box(Math.Min(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y), Math.Max(pointA.x, pointB.x), Math.Max(pointA.y, pointB.y));
            // Also tested by bounds, so a turned box or a polygon counts as its bounding box,
            // unlike in Unity.
            return Query(layerMask).FindAll(c => c.Box().Overlaps(area, 0)).ToArray();
        }

        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = AllLayers)
        {
            Collider2D[] all = OverlapAreaAll(pointA, pointB, layerMask);
            return all.Length > 0 ? all[0] : null;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = AllLayers)
        {
            float length = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            Vector2 d = length > 0 ? new Vector2(direction.x / length, direction.y / length) : Vector2.zero;
            RaycastHit2D best = new RaycastHit2D();
            float bestT = float.PositiveInfinity;
            foreach (Collider2D c in Query(layerMask))
            {
                // The ray is turned back into the shape's upright frame about its centre, the normal turned out again.
                (Box b, float angle) = c.Turned();
                Quaternion turn = Quaternion.Euler(0, 0, angle), back = Quaternion.Inverse(turn);
                Vector2 from = b.Center + (Vector2)(back * (origin - b.Center)), dir = back * d;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                Vector2 normal = new Vector2(-dir.x, -dir.y);
                bool miss = false;
                for (int axis = 0; axis < 2 && !miss; axis++)
                {
                    float o = axis == 0 ? from.x : from.y, v = axis == 0 ? dir.x : dir.y;
                    if (Math.Abs(v) < 1e-9f)
                    {
                        miss = o < b.Min(axis) || o > b.Max(axis);
                        continue;
                    }
                    float t1 = (b.Min(axis) - o) / v, t2 = (b.Max(axis) - o) / v;
                    if (Math.Min(t1, t2) > near)
                    {
                        near = Math.Min(t1, t2);
                        normal = axis == 0 ? new Vector2(v > 0 ? -1 : 1, 0) : new Vector2(0, v > 0 ? -1 : 1);
                    }
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (miss || near > far || far < 0)
                {
                    continue;
                }
                if (near < 0)
                {
                    near = 0;
                    normal = new Vector2(-dir.x, -dir.y);
                }
                normal = turn * normal;
                if (near <= distance && near < bestT)
                {
                    bestT = near;
                    best = new RaycastHit2D
                    {
                        collider = c,
                        point = origin + d * near,
                        normal = normal,
                        distance = near,
                        fraction = float.IsInfinity(distance) || distance <= 0 ? 0 : near / distance
                    };
                }
            }
            return best;
        }
    }
}
