/*
 * Runs a walking enemy's per-frame update. Root motion takes over the whole frame, and death or a
 * cutscene skips it. Otherwise timers, damage, ground, wall and abyss checks run before walking.
 */
using UnityEngine;
namespace DrareTor
{
    public class PorsuerAttackerDefenderEnemy : WalkerEnemy
    {
        public Bounds ViewArea;
        public override void Update()
        {

            if (rootMotion.UseRootMotion)
            {
                HandleRootMotion();
                return;
            }

            if (dead || rootMotion.CutsceneMode)
            {
                return;
            }

            HandleTimeCounters();
            HandleDamage();
            HandleGroundAndWallDetection();
            HandleAbyssDetection();

            HandleWalk();
        }
    }
}
