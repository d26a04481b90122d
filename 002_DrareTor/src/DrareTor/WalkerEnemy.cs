using UnityEngine;

namespace DrareTor
{
    /// <summary>
    /// A walker that patrols: it turns at walls, turns at an abyss by chance, and walks on.
    /// </summary>
    public class WalkerEnemy : WalkerBase
    {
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
            HandleWalk();
        }
    }
}
