using System;
using System.Collections.Generic;
using UnityEngine;

namespace DrareTor
{
    /// <summary>
    /// The player's attack hitbox (also its projectiles). It hits each target once while the target
    /// stays inside, or again every MultiHitInterval seconds while MultiHit is on. AddDamage is
    /// added to DamageValue, and a critical hit multiplies the damage by CriticalMultiplier.
    /// </summary>
    public class AttackCollider : EnemyAIAttackCollider
    {
        [ReadOnlyInPlayMode]
        public CharacterController2D Character;
        public float AddDamage;
        public float CriticalMultiplier = 2;
        [ReadOnlyInPlayMode]
        public float CriticalExpireTime;
        public bool MultiHit;
        public float MultiHitInterval = 0.5f;
        /// <summary>
        /// Targets inside the hitbox and the time each was last hit.
        /// </summary>
        [NonSerialized]
        public Dictionary<Transform, float> CurrentCollidersReceivingDamage = new Dictionary<Transform, float>();

        public virtual void Start()
        {
            FindCharacter();
        }

        /// <summary>
        /// A hitbox on the player finds it in its parents. A projectile flies alone, so it belongs
        /// to the level's player.
        /// </summary>
        void FindCharacter()
        {
            Character = GetComponentInParent<CharacterController2D>();
            if (Character == null)
            {
                Character = GameManager.instance.Player;
            }
        }

        /// <summary>
        /// Every hit until Time.time passes now + seconds is critical. Moves flagged
        /// forceCritical call it for their duration.
        /// </summary>
        public void ForceCritical(float seconds)
        {
            CriticalExpireTime = Time.time + seconds;
        }

        public override void OnTriggerEnter2D(Collider2D col)
        {
            // Boomerang has its own Start and does not call this one.
            if (Character == null)
            {
                FindCharacter();
            }

            DamageTaker target = col.GetComponent<DamageTaker>();
            if (target == null || target == Character || target == GetComponentInParent<DamageTaker>())
            {
                return;
            }

            // A target with several colliders is hit once.
            if (CurrentCollidersReceivingDamage.ContainsKey(target.transform) && !MultiHit)
            {
                return;
            }

            HitTarget(target);
        }

        public void OnTriggerExit2D(Collider2D col)
        {
            DamageTaker target = col.GetComponent<DamageTaker>();
            if (target != null)
            {
                CurrentCollidersReceivingDamage.Remove(target.transform);
            }
        }

        void Update()
        {
            if (!MultiHit)
            {
                return;
            }

            // A copy, because hitting can remove or destroy targets.
            foreach (var pair in new List<KeyValuePair<Transform, float>>(CurrentCollidersReceivingDamage))
            {
                if (pair.Key == null)
                {
                    CurrentCollidersReceivingDamage.Remove(pair.Key);
                }
                else if (Time.time >= pair.Value + MultiHitInterval)
                {
                    HitTarget(pair.Key.GetComponent<DamageTaker>());
                }
            }
        }

        void OnDisable()
        {
            CurrentCollidersReceivingDamage.Clear();
        }

        /// <summary>
        /// The takers read DamageValue and DamageMultiplier, so the bonus is set on them for this
        /// one hit. Example: DamageValue 2, AddDamage 1 and a critical of 2 deal (2 + 1) * 2 = 6.
        /// </summary>
        void HitTarget(DamageTaker target)
        {
            CurrentCollidersReceivingDamage[target.transform] = Time.time;

            float damageValue = DamageValue;
            float damageMultiplier = DamageMultiplier;
            DamageValue += AddDamage;
            if (Time.time < CriticalExpireTime)
            {
                DamageMultiplier *= CriticalMultiplier;
            }

            Hit(target);

            DamageValue = damageValue;
            DamageMultiplier = damageMultiplier;
        }

        public override void RewardExperience(float Xp)
        {
            Character.RewardExperience(Xp, transform.position);
        }
    }
}
