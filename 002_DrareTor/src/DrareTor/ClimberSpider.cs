/*
 * Spider enemy that crawls along surfaces of any orientation: contacts with scalable layers in
 * each physics step record the surface normal as Direction and mark it grounded, and FixedUpdate
 * turns the body toward that normal and moves it along the surface with a push into it. Gravity is
 * on only in steps with no surface contact. Contacts with the one-way layer are ignored from then
 * on, and on death gravity returns, colliders are disabled and the object is destroyed after five
 * seconds.
 */
using UnityEngine;
using DrareTor;


namespace DrareTor
{
    public class ClimberSpider : CharacterBase
    {
        [System.Serializable]
        public class Climb
        {
            [AnimatorStatesDropdown]
            public string ClimbingAnimation;
            CircleCollider2D collider;
            public LayerMask ScalableLayer;
            public LayerMask OnewayLayer;
            public float Speed = 5;
            public float RotationLerpSpeed = 5;
        }
        public Climb climb;
        [ReadOnlyInPlayMode]
        public bool waked = false;
        [ReadOnlyInPlayMode]
        public Vector3 StartPosition;
        private CircleCollider2D circlCollider;
        public Vector2 Direction;
        public bool Grounded = false;
        /// <summary>
        /// Gravity scale read from the rigidbody in Awake and restored whenever the spider has no
        /// hold.
        /// </summary>
        public float GravityBkp = 0;
        // Use this for initialization
        void Awake()
        {
            base.Start();
            circlCollider = GetComponent<CircleCollider2D>();
            StartPosition = transform.position;
            GravityBkp = rb.gravityScale;
            // Gravity starts off; it is on in any physics step without surface contact, so the
            // spider falls once it loses hold, and off again once it holds on.
            rb.gravityScale = 0;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            waked = false;
            CrossFade(idle.IdleAnimation, 0);
        }
      

        public override void FixedUpdate()
        {
            if (rootMotion.UseRootMotion)
            {
                HandleRootMotion();
            }

            if (dead || rootMotion.CutsceneMode)
                return;

            HandleTimeCounters();

            // Grounded is set again by the collision callbacks after each physics step and cleared
            // at its end, so gravity comes back on the first step with no contact and goes off on
            // the next step with contact.
            if (Grounded == false)
            {
                rb.gravityScale = GravityBkp;
            }
            else
            {
                rb.gravityScale = 0;
            }

            Walk();

            Grounded = false;
        }

        public void Walk()
        {
            if (stunned)
                return;


            //Código para manter rotação.
            Quaternion newRotation = Quaternion.LookRotation(Vector3.forward, Direction);

            var angle = newRotation.eulerAngles;

            // Brings the target angle within 180 degrees of the current one so the difference
            // measures the short way round, e.g. target 350 with current 10 becomes -10, a 20
            // degree gap.
            if (Mathf.Abs(angle.z - transform.eulerAngles.z) > 180)
            {
                if (angle.z > transform.eulerAngles.z)
                {
                    angle.z -= 360;
                }
                else
                {
                    angle.z += 360;
                }
            }
            // Gaps under 15 degrees snap at once; larger ones turn gradually at RotationLerpSpeed.
            if (Mathf.Abs(angle.z - transform.eulerAngles.z) < 15)
            {
                transform.rotation = newRotation;
            }
            else
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, newRotation, climb.RotationLerpSpeed * Time.fixedDeltaTime);
            }
            //Código para Anda Nivelado com a rotação
            if (Grounded)
            {
                // The local vector (±1, -0.5), signed by facing, is rotated into the surface
                // frame, giving motion along the surface with a pull toward it, scaled by Speed;
                // e.g. unrotated and facing right at Speed 5 it gives (5, -2.5).
                velocity = transform.rotation * (transform.localScale.x > 0 ? new Vector2(1, -0.5f) : new Vector2(-1, -0.5f)) * climb.Speed;
                CrossFade(climb.ClimbingAnimation, 0);
            }
        }

        


        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (climb.ScalableLayer.Contains(collision.gameObject.layer))
            {
                Grounded = true;
                if (collision.contacts.Length > 0)
                {
                    // The last contact's normal becomes the direction the spider's up axis is
                    // turned to.
                    Direction = collision.contacts[collision.contacts.Length - 1].normal;
                }
            }
            else if (climb.OnewayLayer.Contains(collision))
            {
                Physics2D.IgnoreCollision(circlCollider, collision.collider);
            }
        }

        private void OnCollisionStay2D(Collision2D collision)
        {
            // Running the enter logic on every contact step keeps Grounded set while the contact
            // lasts, since FixedUpdate clears it.
            OnCollisionEnter2D(collision);
        }

        public override void Die(bool agressorOnRight = true)
        {
            // Gravity is restored so the dead body falls.
            rb.gravityScale = GravityBkp;
            dead = true;
            StartCoroutine(ColorFlickCo());
            an.enabled = false;
            Collider2D[] colliders = GetComponents<Collider2D>();
            foreach (Collider2D col in colliders)
            {
                col.enabled = false;
            }

            if (damage.SpeedWhenDying != Vector2.zero)
            {
                // The death launch is mirrored horizontally when the aggressor is on the left.
                velocity = new Vector2(agressorOnRight ? damage.SpeedWhenDying.x : -damage.SpeedWhenDying.x, damage.SpeedWhenDying.y);
            }
            Destroy(gameObject, 5);
        }
    }

}
