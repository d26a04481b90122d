/*
 * Keeps a pursuing enemy within the horizontal span of GuardianArea. Its Update mirrors the base
 * one but returns while root motion runs, calls Die when life drops under 0.01, and always scans
 * for the player. It runs CheckGuardLimit before the flip, move and walk steps, so HandleWalk sees
 * the current limit flag. While patrolling past the limit it turns back toward the area's center;
 * while pursuing it stops at the limit unless PassTheLimitDuringThePursuit is set.
 */
using UnityEngine;
using System;
namespace DrareTor
{
    public class PursuerAttackerGuarderEnemy : PursuerAttackerEnemy
    {
        public GuardianScope guardianScope;
        [Serializable]
        public class GuardianScope
        {
            /// <summary>
            /// When set, a pursuit may carry the enemy past GuardianArea.
            /// </summary>
            public bool PassTheLimitDuringThePursuit;
        }

        [ReadOnlyInPlayMode] public Bounds GuardianArea;
        /// <summary>
        /// Set by CheckGuardLimit each frame.
        /// </summary>
        [ReadOnlyInPlayMode] public bool OutOfGuardianScopeLimit;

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

            if (damage.life < 0.01f)
            {
                Die(true);
            }

            HandleTimeCounters();
            ScanPlayer();
            CheckGuardLimit();
            HandleFlipToPlayer();

            HandleMoves();
            HandleGroundAndWallDetection();
            HandleAbyssDetection();
            HandleWalk();
        }

        protected override void HandleWalk()
        {
            if (OnMove || stunned && !walk.WalkOnDamage)
            {
                return;
            }

            if (grounded)
            {
                if (Porsuiting)
                {
                    // Adds the limit to the base stop conditions: being out of scope without
                    // permission to pass halts the chase.
                    if (FacingWall || facingAbyss || Time.time < CurrentMoveFatigueExpireTime ||
                        (_pursuit.StopWhenFacingPlayer && facingRight != targetCharacter.facingRight ||
                        OutOfGuardianScopeLimit && !guardianScope.PassTheLimitDuringThePursuit))
                    {
                        velocity = new Vector2(Mathf.Lerp(velocity.x, 0, walk.WalkAceleration * Time.deltaTime), velocity.y);
                        CrossFade(idle.IdleAnimation, 0);
                    }
                    else
                    { 
                        velocity = new Vector2(Mathf.Lerp(velocity.x, facingRight ? _pursuit.RunSpeed : -_pursuit.RunSpeed, _pursuit.RunAceleration * Time.deltaTime), velocity.y);
                        CrossFade(walk.WalkAnimation, 0);
                    }
                }
                else
                {
                    if(OutOfGuardianScopeLimit)
                    {
                        // Passes true when left of the area's center and false otherwise, so the
                        // turn depends on position, not on the current facing.
                        Flip(transform.position.x < GuardianArea.center.x ? true : false);
                    }
                    else if (FacingWall || (facingAbyss && UnityEngine.Random.Range(0, 100.1f) < flip.WhenFacingTheAbyss))
                    {
                        Flip(!facingRight);
                    }

                    velocity = new Vector2(Mathf.Lerp(velocity.x, facingRight ? walk.WalkSpeed : -walk.WalkSpeed, walk.WalkAceleration * Time.deltaTime), velocity.y);
                    CrossFade(walk.WalkAnimation, 0);
                }
            }
            else
            {
                CrossFade(idle.IdleAnimation, 0);
            }
        }

        public virtual void CheckGuardLimit()
        {
            // The enemy is out of scope only when beyond an edge and facing further away. With
            // min.x = 0, at x = -1 facing left it is out, but facing right it is not, so it can
            // walk back in.
            if (transform.position.x < GuardianArea.min.x && !facingRight)
            {
                OutOfGuardianScopeLimit = true;
            }
            else if (transform.position.x > GuardianArea.max.x && facingRight)
            {
                OutOfGuardianScopeLimit = true;
            }
            else
            {
                OutOfGuardianScopeLimit = false;
            }
        }
    }
}
