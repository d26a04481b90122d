// Stand-in for the Unity engine: Rigidbody2D, a plain axis-aligned body moved by Physics2D.Simulate that pushes the
// dynamic bodies in its way and loses speed to friction where it rests on a solid.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        [field: SerializeField] public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;
        [field: SerializeField] public float mass { get; set; } = 1;
        [field: SerializeField] public float gravityScale { get; set; } = 1;
        [field: SerializeField] public bool simulated { get; set; } = true;
        [field: SerializeField] public RigidbodyConstraints2D constraints { get; set; }
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }

        // The friction of Unity's default physics material.
        const float Friction = 0.4f;

        internal Vector2 lastVelocity;
        bool moving;
        Vector2 moveTarget;

        public bool isKinematic
        {
            get => bodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        // The body moves there at the next physics step (kinematic bodies too).
        public void MovePosition(Vector2 position)
        {
            moving = true;
            moveTarget = position;
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += force * (mode == ForceMode2D.Impulse ? 1 / mass : Time.fixedDeltaTime / mass);
        }

        // One physics step; a dynamic body stops at the given solids and at the other moving bodies' colliders, or
        // pushes those bodies (axis by axis, x then y).
        internal void Step(float dt, List<(Collider2D, Box)> solids, List<(Collider2D collider, Rigidbody2D body)> others = null)
        {
            lastVelocity = velocity;
            Vector2 delta;
            if (moving)
            {
                moving = false;
                delta = new Vector2(moveTarget.x - position.x, moveTarget.y - position.y);
            }
            else if (bodyType == RigidbodyType2D.Dynamic)
            {
                velocity += Physics2D.gravity * gravityScale * dt;
                delta = velocity * dt;
            }
            else if (bodyType == RigidbodyType2D.Kinematic)
            {
                delta = velocity * dt;
            }
            else
            {
                return;
            }

            Vector2 v = velocity;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
            {
                v.x = 0;
                delta.x = 0;
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
            {
                v.y = 0;
                delta.y = 0;
            }
            velocity = v;

            if (solids == null)
            {
                position += delta;
                return;
            }
            MoveAxis(0, delta.x, solids, others, true);
            if (MoveAxis(1, delta.y, solids, others, true) && delta.y < 0)
            {
                // Resting on a solid: friction takes horizontal speed, up to all of it.
                float slow = Friction * (Physics2D.gravity * gravityScale).magnitude * dt;
                velocity = new Vector2(Mathf.MoveTowards(velocity.x, 0, slow), velocity.y);
            }
        }

        // Moves along one axis as far as the solids and the other bodies' colliders let it. With push, another body in
        // the way that is not frozen on the axis is pushed on, stopped by all the rest, and this body follows it.
        // Returns whether the body was stopped short.
        bool MoveAxis(int axis, float d, List<(Collider2D, Box)> solids, List<(Collider2D collider, Rigidbody2D body)> others, bool push)
        {
            if (d == 0)
            {
                return false;
            }
            List<Collider2D> own = others.FindAll(o => ReferenceEquals(o.body, this)).ConvertAll(o => o.collider);
            float allowed = d;
            foreach ((Collider2D s, Box o) in solids)
            {
                allowed = Reach(axis, allowed, own, s, o);
            }
            RigidbodyConstraints2D frozen = axis == 0 ? RigidbodyConstraints2D.FreezePositionX : RigidbodyConstraints2D.FreezePositionY;
            foreach ((Collider2D s, Rigidbody2D body) in others)
            {
                float reach = ReferenceEquals(body, this) ? allowed : Reach(axis, allowed, own, s, s.Box());
                if (reach != allowed && push && (body.constraints & frozen) == 0)
                {
                    Vector2 before = body.position;
                    body.MoveAxis(axis, allowed - reach, solids, others, false);
                    reach += axis == 0 ? body.position.x - before.x : body.position.y - before.y;
                }
                allowed = reach;
            }

            Vector2 p = position;
            position = axis == 0 ? new Vector2(p.x + allowed, p.y) : new Vector2(p.x, p.y + allowed);
            if (allowed != d)
            {
                velocity = axis == 0 ? new Vector2(0, velocity.y) : new Vector2(velocity.x, 0);
            }
            return allowed != d;
        }

        // How far (up to d) the own colliders go along the axis before they meet the collider s with bounds o.
        static float Reach(int axis, float d, List<Collider2D> own, Collider2D s, Box o)
        {
            foreach (Collider2D c in own)
            {
                Box b = c.Box();
                int other = 1 - axis;
                if (!(b.Min(other) < o.Max(other) - Physics2D.Eps && b.Max(other) > o.Min(other) + Physics2D.Eps)
                    || Physics2D.GetIgnoreCollision(c, s))
                {
                    continue;
                }
                if (d > 0 && b.Max(axis) <= o.Min(axis) + Physics2D.Eps)
                {
                    d = Math.Min(d, Math.Max(0, o.Min(axis) - b.Max(axis)));
                }
                else if (d < 0 && b.Min(axis) >= o.Max(axis) - Physics2D.Eps)
                {
                    d = Math.Max(d, Math.Min(0, o.Max(axis) - b.Min(axis)));
                }
            }
            return d;
        }
    }
}
