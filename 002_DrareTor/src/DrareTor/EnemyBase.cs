/*
 * Enemy character whose FixedUpdate only applies root motion when it is enabled, and whose Update
 * runs time counters and damage handling unless the enemy is dead or in cutscene mode.
 */
using UnityEngine;
namespace DrareTor
{
    public class EnemyBase : CharacterBase
    {
        [HideInInspector]
        public float RewardInExperience = 10f;

        public override void FixedUpdate()
        {
            if (rootMotion.UseRootMotion)
                HandleRootMotion();
        }
        public virtual void Update()
        {
            if (dead || rootMotion.CutsceneMode)
            {
                return;
            }
            HandleTimeCounters();
            HandleDamage();
        }
        public override void TakeDamage(EnemyAIAttackCollider Agressor, bool FromRight)
        {
            base.TakeDamage(Agressor, FromRight);
            // This is read after the base call, so a hit that leaves life at or below zero credits
            // the attacker with RewardInExperience.
            if (damage.life <= 0)
                Agressor.RewardExperience(RewardInExperience);
        }


    }
}
