// Stand-in for the Unity engine: 2D colliders, each seen by the physics as the axis-aligned bounds of its shape turned
// with its transform; a raycast meets a box collider turned.
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        [field: SerializeField] public bool isTrigger { get; set; }
        [field: SerializeField] public Vector2 offset { get; set; }

        // The body on this object or the nearest parent.
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public Bounds bounds
        {
            get
            {
                Box b = Box();
                return new Bounds(new Vector3((b.x0 + b.x1) * 0.5f, (b.y0 + b.y1) * 0.5f, transform.position.z), new Vector3(b.x1 - b.x0, b.y1 - b.y0, 0));
            }
        }

        internal abstract Box Box();

        // What a raycast meets: upright bounds and the z angle they turn by about their centre. Only a box turns;
        // the other shapes are met by their bounds.
        internal virtual (Box upright, float angle) Turned() => (Box(), 0);

        // Bounds of a shape of the given half size around offset, scaled by the transform.
        internal Box AroundOffset(float halfX, float halfY)
        {
            Vector3 c = transform.TransformPoint(offset);
            Vector3 s = transform.lossyScale;
            halfX *= Math.Abs(s.x);
            halfY *= Math.Abs(s.y);
            return new Box(c.x - halfX, c.y - halfY, c.x + halfX, c.y + halfY);
        }

        // Bounds of the given local points (plus offset) in world space.
        internal Box OfPoints(Vector2[] points)
        {
            if (points == null || points.Length == 0)
            {
                return AroundOffset(0, 0);
            }
            Box b = new Box(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);
            foreach (Vector2 p in points)
            {
                Vector3 w = transform.TransformPoint(p + offset);
                b = new Box(Math.Min(b.x0, w.x), Math.Min(b.y0, w.y), Math.Max(b.x1, w.x), Math.Max(b.y1, w.y));
            }
            return b;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = new Vector2(1, 1);

        // The bounds of its four corners, turned with the transform.
        internal override Box Box()
        {
            float x = size.x * 0.5f, y = size.y * 0.5f;
            return OfPoints(new[] { new Vector2(-x, -y), new Vector2(-x, y), new Vector2(x, y), new Vector2(x, -y) });
        }

        internal override (Box upright, float angle) Turned() => (AroundOffset(size.x * 0.5f, size.y * 0.5f), transform.eulerAngles.z);
    }

    public class CircleCollider2D : Collider2D
    {
        [field: SerializeField] public float radius { get; set; } = 0.5f;

        internal override Box Box()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            Vector3 c = transform.TransformPoint(offset);
            return new Box(c.x - r, c.y - r, c.x + r, c.y + r);
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2[] points { get; set; } =
            { new Vector2(-0.5f, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, -0.5f) };

        internal override Box Box() => OfPoints(points);
    }

    public class EdgeCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        internal override Box Box() => OfPoints(points);
    }
}
