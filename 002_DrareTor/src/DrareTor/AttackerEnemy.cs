/*
 * Runs a melee enemy that starts an attack when a target layer enters AttackTriggerArea and turns
 * around when one enters TurnBackTriggerArea. Update calls, in order, flipping, attacking, the
 * stun timer and damage handling. These steps share the stunned and Attacking flags through
 * StunExpirationTime. An attack sets that expiry to the attack's duration, which locks the enemy
 * for the swing. AttackFatigueExpireTime then adds a cooldown before the next attack.
 */
using UnityEngine;


using System;

namespace DrareTor
{
    public class AttackerEnemy : EnemyBase
    {
        [Serializable]
        public class Attack
        {
            [AnimatorStatesDropdown()]
            public string animation;
            [AnimatorGetStateLength("animation")]
            public float Duration;
            public LayerMask TargetLayer;
            public float Fatigue = 0.5f;
            public bool WhileDamage = true;
        }
        public Attack attack;
        [HideInInspector]
        public Bounds AttackTriggerArea;
        [HideInInspector]
        public Bounds TurnBackTriggerArea;
        [ReadOnlyInPlayMode]
        public bool Attacking;
        [ReadOnlyInPlayMode]
        public float AttackFatigueExpireTime;
        float BlockFlipExpireTime;
        public override void Update()
        {

            // While dead or in a cutscene, none of the steps below run.
            if (dead || rootMotion.CutsceneMode)
                return;

            // Flipping runs before attacking, so an attack that starts this frame already faces
            // the new way.
            HandleFlipToPlayer();
            HandleAttack();
            HandleTimeCounters();
            HandleDamage();
        }
        protected override void HandleTimeCounters()
        {
            // Attacking simply mirrors the stun window. It is true whenever StunExpirationTime is
            // still ahead, whatever set it.
            if (Time.time < StunExpirationTime)
            {
                stunned = true;
                Attacking = true;
            }
            else
            {
                Attacking = false;
                stunned = false;
            }
        }
        protected override void HandleDamage()
        {
            // Damage handling is skipped for the whole stun window, which includes an attack's own
            // duration.
            if (stunned)
                return;

            base.HandleDamage();
        }
        public virtual void HandleAttack()
        {
            // If WhileDamage is false, a stun blocks the start of a new attack.
            if (stunned && !attack.WhileDamage)
                return;

            // A new attack waits out the fatigue cooldown from the last one.
            if (Time.time < AttackFatigueExpireTime)
                return;

            if (CheckTrigger(AttackTriggerArea, attack.TargetLayer, Color.red))
            {
                Attacking = true;
                stunned = true;
                // For example, an attack at time 10 with Duration 1 and Fatigue 0.5 stuns the
                // enemy until 11. The next attack can then start at 11.5.
                StunExpirationTime = Time.time + attack.Duration;
                AttackFatigueExpireTime = StunExpirationTime + attack.Fatigue;
                CrossFade(attack.animation);
            }
        }
        public virtual void HandleFlipToPlayer()
        {
            // The enemy never turns mid-attack. With WhileDamage off, it also never turns while
            // stunned.
            if (Attacking || (stunned && !attack.WhileDamage))
                return;

            if (Time.time < BlockFlipExpireTime)
                return;

            if (CheckTrigger(TurnBackTriggerArea, attack.TargetLayer, Color.yellow))
            {
                Flip(!facingRight);
                // Further flips are blocked for 0.2 s, so a target that stays in the trigger does
                // not flip the enemy every frame.
                BlockFlipExpireTime = Time.time + 0.2f;
            }
        }
    }
}
