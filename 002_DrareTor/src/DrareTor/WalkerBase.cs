using System;
using UnityEngine;

namespace DrareTor
{
    /// <summary>
    /// A character that walks on the ground. It finds the ground under it, a wall or an abyss ahead,
    /// and walks the way it faces.
    /// </summary>
    public class WalkerBase : CharacterBase
    {
        [Serializable]
        public class Walk
        {
            [AnimatorStatesDropdown(0)]
            public string WalkAnimation;
            public float WalkSpeed = 4;
            public float WalkAceleration = 20;
            public float WalkDeceleration = 20;
            public LayerMask GroundLayer;
            public LayerMask WallLayer;
            public AudioClip LandSfx;
            [Range(0, 1)]
            public float LandSfxVolume = 1;
            public bool disable;
            /// <summary>
            /// Keeps walking while stunned.
            /// </summary>
            public bool WalkOnDamage;
        }
        public Walk walk;

        [Serializable]
        public class FlipSettings
        {
            /// <summary>
            /// Percent chance to turn, rolled every frame while an abyss is ahead.
            /// </summary>
            [Range(0, 100)]
            public float WhenFacingTheAbyss = 100;
        }
        public FlipSettings flip;

        [ReadOnlyInPlayMode]
        public bool grounded;
        [ReadOnlyInPlayMode]
        public bool FacingWall;
        [ReadOnlyInPlayMode]
        public bool facingAbyss;

        /// <summary>
        /// The wall box, relative to the character when it faces right. Facing left, its x offsets
        /// are mirrored.
        /// </summary>
        public Bounds WallDetectorArea;
        /// <summary>
        /// The ground circle's centre, relative to the character. It is not mirrored.
        /// </summary>
        public Vector3 GroundDetectionPoint;
        public float GroundDetectorRadius = 0.1f;
        /// <summary>
        /// Scales the walk speed. Example: 0.5 walks at half WalkSpeed.
        /// </summary>
        public float WalkIntensity = 1;
        [HideInInspector]
        public MovingPlatform MovingPlatform;

        protected virtual void HandleGroundAndWallDetection()
        {
            grounded = Physics2D.OverlapCircle((Vector2)(transform.position + GroundDetectionPoint), GroundDetectorRadius, walk.GroundLayer) != null;

            FacingWall = Physics2D.OverlapArea(transform.position + (facingRight ? WallDetectorArea.min : new Vector3(-WallDetectorArea.min.x, WallDetectorArea.min.y)), transform.position + (facingRight ? WallDetectorArea.max : new Vector3(-WallDetectorArea.max.x, WallDetectorArea.max.y)), walk.WallLayer) != null;
        }

        /// <summary>
        /// The abyss probe is the ground circle moved forward to the far edge of the wall box. No
        /// ground there means an abyss ahead.
        /// </summary>
        protected virtual void HandleAbyssDetection()
        {
            Vector3 probe = new Vector3(facingRight ? WallDetectorArea.max.x : -WallDetectorArea.max.x, GroundDetectionPoint.y);
            facingAbyss = Physics2D.OverlapCircle((Vector2)(transform.position + probe), GroundDetectorRadius, walk.GroundLayer) == null;
        }

        /// <summary>
        /// On the ground, speeds up toward WalkSpeed the way it faces, by WalkAceleration per
        /// second. It turns at a wall and, by chance, at an abyss; walls on both sides stop it.
        /// </summary>
        protected virtual void HandleWalk()
        {
            if (walk.disable || stunned && !walk.WalkOnDamage || !grounded)
            {
                return;
            }

            // Range goes slightly above 100 so a chance of 100 always turns.
            if (FacingWall || (facingAbyss && UnityEngine.Random.Range(0, 100.1f) < flip.WhenFacingTheAbyss))
            {
                Flip(!facingRight);
                HandleGroundAndWallDetection();
            }

            if (FacingWall)
            {
                velocity = new Vector2(0, velocity.y);
                CrossFade(idle.IdleAnimation, 0f);
                return;
            }

            float TargetSpeed = (facingRight ? walk.WalkSpeed : -walk.WalkSpeed) * WalkIntensity;
            velocity = new Vector2(hardApproximation(velocity.x, TargetSpeed, walk.WalkAceleration * Time.deltaTime), velocity.y);
            CrossFade(walk.WalkAnimation, 0f);
        }
    }
}
