using System;
using UnityEngine;

namespace DrareTor
{
    /// <summary>
    /// A walker that patrols: it turns at walls, turns at an abyss by chance, and walks on.
    /// </summary>
    public class WalkerEnemy : WalkerBase
    {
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

        /// <summary>
        /// Like EnemyBase, the physics step only applies root motion. Update does the rest.
        /// </summary>
        public override void FixedUpdate()
        {
            if (rootMotion.UseRootMotion)
            {
                HandleRootMotion();
            }
        }

        public virtual void Update()
        {
            if (dead || rootMotion.CutsceneMode || rootMotion.UseRootMotion)
            {
                return;
            }

            HandleTimeCounters();
            HandleGroundAndWallDetection();
            HandleAbyssDetection();

            // Range goes slightly above 100 so a chance of 100 always turns.
            if (grounded && !stunned && (FacingWall || (facingAbyss && UnityEngine.Random.Range(0, 100.1f) < flip.WhenFacingTheAbyss)))
            {
                Flip(!facingRight);
                HandleGroundAndWallDetection();
            }

            HandleWalk();
        }
    }
}
