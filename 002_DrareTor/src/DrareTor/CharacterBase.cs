/*
 * Serves as the shared base for 2D characters driven by a Rigidbody2D and an Animator. Start
 * caches the components and snaps to idle, and OnEnable runs it again. Each physics step either
 * applies the accumulated root motion, or, unless the character is dead or in cutscene mode,
 * updates the stun timer and falls back to idle. OnAnimatorMove collects the animator's movement
 * into DeltaPosition and DeltaRotation, and HandleRootMotion applies them and resets them.
 * TakeDamage lowers damage.life and, while life stays above zero, starts stun, knockback and
 * flashing; otherwise it calls Die.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DrareTor
{
    /// <summary>
    /// Unity adds a Rigidbody2D when this component is added, which Start relies on; the Animator
    /// and Collider2D have no such guarantee.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public class CharacterBase : DamageTaker
    {
        /// <summary>
        /// Cached in Start; TakeDamage returns early while it is still null.
        /// </summary>
        protected Animator an;
        protected Rigidbody2D rb;
        protected Collider2D bodyCollider;
        public Idle idle;
        /// <summary>
        /// Shared flags read by FixedUpdate, TakeDamage and the root motion methods; CutsceneMode
        /// blocks both damage and stun updates.
        /// </summary>
        public RootMotion rootMotion;
        /// <summary>
        /// Holds health and the hurt and death settings; TakeDamage lowers life in place.
        /// </summary>
        public Damage damage;
        public LDebug debug;

        /// <summary>
        /// Each of these read-only properties forwards one flag from debug, so debug must be
        /// assigned before any of them is read.
        /// </summary>
        public bool logRigidbody
        {
            get
            {
                return this.debug.logRigidbody;
            }
        }

        public bool logAnimator
        {
            get
            {
                return this.debug.logAnimator;
            }
        }

        public bool logRootMotion
        {
            get
            {
                return this.debug.logRootMotion;
            }
        }

        public bool logMoves
        {
            get
            {
                return this.debug.logMoves;
            }
        }

        public bool pauseOnStartMove
        {
            get
            {
                return this.debug.pauseOnStartMove;
            }
        }

        public bool logFunctionCalls
        {
            get
            {
                return this.debug.logFunctionCalls;
            }
        }

        public bool HilightOverlapAreas
        {
            get
            {
                return this.debug.HilightOverlapAreas;
            }
        }

        public bool flipLog
        {
            get
            {
                return this.debug.flipLog;
            }
        }

        /// <summary>
        /// The sign of localScale.x mirrors this flag, and Flip keeps the two in step; trigger
        /// boxes, forces and velocities mirror their X by it.
        /// </summary>
        [ReadOnlyInPlayMode]
        public bool facingRight = true;
        /// <summary>
        /// While true, TakeDamage ignores hits where facingRight equals agressorOnRight.
        /// </summary>
        [ReadOnlyInPlayMode]
        public bool defendingForward;
        [ReadOnlyInPlayMode]
        public float StunnedExpirationTime = 0f;
        /// <summary>
        /// Set by TakeDamage and HandleTimeCounters; while it is true, HandleDamage does not force
        /// the idle animation.
        /// </summary>
        [ReadOnlyInPlayMode]
        public bool stunned = false;
        [ReadOnlyInPlayMode]
        public bool dead = false;
        private float ApplyGravity = 1.0f;
        /// <summary>
        /// Time.time until which TakeDamage ignores hits. ImmunityFlickCo writes it when it starts.
        /// </summary>
        [ReadOnlyInPlayMode]
        public float ImunityExpireTime;
        /// <summary>
        /// Time.time until which HandleTimeCounters keeps stunned true.
        /// </summary>
        [ReadOnlyInPlayMode]
        public float StunExpirationTime;
        /// <summary>
        /// Holds the collider found by the last CheckTrigger call of either overload, or null when
        /// that box was empty.
        /// </summary>
        [ReadOnlyInPlayMode]
        public Collider2D TriggererCollider;

        /// <summary>
        /// Prefab loaded in Start and passed to TextPopUp.Create on each hit.
        /// </summary>
        private GameObject damageCounterTextPopUp;
        /// <summary>
        /// Filled once by whichever flash coroutine runs first, along with the root renderer's
        /// color at that moment; both coroutines blend from or restore originalColor.
        /// </summary>
        private SpriteRenderer[] allSpriteRenderers;
        private Color originalColor;

        /// <summary>
        /// True while ColorFlickCo runs.
        /// </summary>
        protected bool flicking;
        /// <summary>
        /// Root motion gathered by OnAnimatorMove between physics steps; HandleRootMotion applies
        /// it and resets it.
        /// </summary>
        protected Vector3 DeltaPosition;
        protected Quaternion DeltaRotation = Quaternion.identity;
        protected Vector3 TotalDisplacement;

        /// <summary>
        /// Gravity scale saved by EnableRootMotion when it zeroes gravity; DisableRootMotion writes
        /// it back.
        /// </summary>
        private float _gravityScaleBk;

        // From Monobehaviour...

        public virtual void OnDrawGizmos()
        {

        }

        /// <summary>
        /// Runs from Unity, from OnEnable and from Ressurect, so each run fetches the components
        /// again, reloads the popup prefab and snaps back to idle.
        /// </summary>
        public virtual void Start()
        {
            rb = GetComponent<Rigidbody2D>();
            an = GetComponent<Animator>();
            bodyCollider = GetComponent<Collider2D>();
            // OnAnimatorMove reads the animator's deltaPosition and deltaRotation, which come from
            // root motion.
            an.applyRootMotion = true;

            damageCounterTextPopUp = FileUtility.LoadFile("damageCounterTextPopUp") as GameObject;

            // Only ever sets true, so a character placed with a negative scale keeps whatever
            // facingRight value was serialized.
            if (transform.localScale.x > 0) { facingRight = true; }

            // A zero transition jumps straight into the idle state.
            CrossFade(idle.IdleAnimation, 0f);
        }

        /// <summary>
        /// Unity calls OnEnable before the first Start, so Start runs twice when the object first
        /// activates, and once more on each later enable.
        /// </summary>
        public virtual void OnEnable()
        {
            Start();
        }

        /// <summary>
        /// Root motion takes precedence: while UseRootMotion is true, the stun timer is not updated
        /// and the idle fallback does not run, even when dead.
        /// </summary>
        public virtual void FixedUpdate()
        {
            //Here root motion control occurs if enabled 
            if (rootMotion.UseRootMotion == true)
            {
                HandleRootMotion();
            }
            else
            {
                if (dead || rootMotion.CutsceneMode) { return; }

                HandleTimeCounters();
                HandleDamage();
            }
        }

        // From CharacterBase

        protected virtual void HandleDamage()
        {
            if (!stunned)
            {
                CrossFade(idle.IdleAnimation, 0f);
            }
        }

        /// <summary>
        /// Derives stunned from StunExpirationTime on each step. A hit with no stun duration sets
        /// stunned without moving StunExpirationTime, so the next step clears it here and, if
        /// ImunityDuration is nonzero, starts ImmunityFlickCo.
        /// </summary>
        protected virtual void HandleTimeCounters()
        {
            if (Time.time < StunExpirationTime)
            {
                stunned = true;
            }
            else
            {
                if (stunned && damage.ImunityDuration != 0)
                {
                    StartCoroutine(ImmunityFlickCo());
                }
                stunned = false;
            }
        }

        /// <summary>
        /// Moves current toward target by at most Rate without passing it. With current 2, target 5
        /// and Rate 2, it returns 4 and then 5. Going from 5 toward 3 with Rate 4, the clamp stops
        /// at 3. A negative Rate leaves current unchanged.
        /// </summary>
        protected float hardApproximation(float current, float target, float Rate)
        {
            if (current == target) { return target; }
            if (current < target)
            {
                current = Mathf.Clamp(current + Rate, current, target);
            }
            else
            {
                current = Mathf.Clamp(current - Rate, target, current);
            }

            return current;
        }

        /// <summary>
        /// The two colliders ignore each other for time seconds and then collide again. Because
        /// this is a coroutine on this object, it stops without restoring collision if the object
        /// is deactivated during the wait.
        /// </summary>
        public virtual IEnumerator IgnoreCollision(Collider2D bodyCollider, Collider2D platform, float time)
        {
            Physics2D.IgnoreCollision(bodyCollider, platform, true);
            yield return new WaitForSeconds(time);
            Physics2D.IgnoreCollision(bodyCollider, platform, false);
        }

        /// <summary>
        /// A call with no arguments binds here rather than to Flip(true), because C# prefers the
        /// overload that needs no default arguments, so Flip() toggles direction.
        /// </summary>
        public virtual void Flip()
        {
            Flip(!facingRight);
        }

        /// <summary>
        /// Only the sign of localScale.x changes, and Y, Z and the magnitude are kept, so repeated
        /// calls with the same value change nothing further.
        /// </summary>
        public virtual void Flip(bool _facingRight = true)
        {
            if (flipLog)
            {
                Debug.Log(gameObject.name + ".Flip(" + _facingRight + ")");
            }

            if (_facingRight)
            {
                facingRight = true;
                transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);

            }
            else
            {
                facingRight = false;
                transform.localScale = new Vector3(-Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
            }
        }

        /// <summary>
        /// Returns empty here; CrossFade appends its text to the animator log.
        /// </summary>
        public virtual string GetStatusVariables()
        {
            return string.Empty;
        }

        /// <summary>
        /// Every animator state change in this class goes through these wrappers, except the idle
        /// crossfade in TakeDamage's stun branch, which calls the Animator directly and is not
        /// logged.
        /// </summary>
        public virtual void CrossFade(string StateName, float TransitionDuration = 0f)
        {
            if (logAnimator)
            {
                Debug.Log(gameObject.name + ".Animator(" + StateName + "," + TransitionDuration + ") Frame: " + Time.frameCount + "\n Status:\n" + GetStatusVariables());
                ScreenLog.Log(StateName + "," + TransitionDuration);
            }

            an.CrossFade(StateName, TransitionDuration);
        }

        /// <summary>
        /// Passing a layer and normalizedTime 0 lets TakeDamage restart the damage state from its
        /// start on layer 0, even while it is already playing.
        /// </summary>
        public virtual void CrossFade(string StateName, float TransitionDuration, int layer, float normalizedTime)
        {
            if (logAnimator)
            {
                Debug.Log(gameObject.name + ".Animator(" + StateName + "," + TransitionDuration + "," + layer + "," + normalizedTime + ") Frame: " + Time.frameCount);
                ScreenLog.Log(StateName + "," + TransitionDuration);
            }

            an.CrossFade(StateName, TransitionDuration, layer, normalizedTime);
        }

        /// <summary>
        /// Every velocity write in this class goes through this setter so logRigidbody can log it;
        /// AddForceX and AddForceY act on rb directly.
        /// </summary>
        public Vector2 velocity
        {
            get { return rb.velocity; }
            set
            {
                if (logRigidbody)
                {
                    Debug.Log(gameObject.name + ".rigidbody.velocity=" + value + " Frame: " + Time.frameCount);
                    ScreenLog.Log(gameObject.name + ".rb.velocity=" + value);
                }

                rb.velocity = value;
            }
        }

        /// <summary>
        /// Tests a box set relative to the character, mirrored by facingRight. Facing left negates
        /// the X of min and max, which swaps the corners' sides; OverlapArea accepts any two
        /// opposite corners. For min (0.5,0), max (1.5,1) at position (10,0), it checks X from 10.5
        /// to 11.5 facing right and from 8.5 to 9.5 facing left.
        /// </summary>
        protected virtual bool CheckTrigger(Bounds bounds, LayerMask layer, Color color)
        {
            Collider2D overlapArea = Physics2D.OverlapArea(transform.position + (facingRight ? bounds.min : new Vector3(-bounds.min.x, bounds.min.y, 0)),
                                                 transform.position + (facingRight ? bounds.max : new Vector3(-bounds.max.x, bounds.max.y, 0)), layer);

            TriggererCollider = overlapArea;

            if (overlapArea)
            {
                if (HilightOverlapAreas)
                {
                    bounds.DrawBox(transform.position, !facingRight, color, 3f);
                }
                return true;

            }
            else
            {
                if (HilightOverlapAreas)
                {
                    // Color is a struct, so this changes only the local copy and gives a miss a
                    // 0.5 alpha.
                    color.a = 0.5f;
                    bounds.DrawBox(transform.position, !facingRight, color, 0.02f);
                }
                
            }

            return false;
        }

        /// <summary>
        /// Runs the same test driven by a TriggerBox; TargetLayer, cast to int, is the layer mask.
        /// </summary>
        protected virtual bool CheckTrigger(TriggerBox triggerBox)
        {
            Bounds bounds = triggerBox.Bounds;
            Color color = triggerBox.TriggerColor;
            Collider2D overlapArea = Physics2D.OverlapArea(transform.position + (facingRight ? bounds.min : new Vector3(-bounds.min.x, bounds.min.y, 0)),
                                                 transform.position + (facingRight ? bounds.max : new Vector3(-bounds.max.x, bounds.max.y, 0)),
                                                 (int)triggerBox.TargetLayer);
            TriggererCollider = overlapArea;

            if (overlapArea)
            {
                if (HilightOverlapAreas)
                {
                    bounds.DrawBox(transform.position, !facingRight, color, 3f);
                }
                return true;

            }
            else
            {
                if (HilightOverlapAreas)
                {
                    color.a = 0.5f;
                    bounds.DrawBox(transform.position, !facingRight, color, 0.02f);
                }
                
            }

            return false ;
        }

        /// <summary>
        /// Ignores hits in cutscene mode, after death, during immunity, or before the animator is
        /// cached. The damage is DamageValue times DamageMultiplier, so 10 × 1.5 removes 15 life.
        /// </summary>
        public override void TakeDamage(EnemyAIAttackCollider Agressor, bool agressorOnRight)
        {
            //it means its on a cutscene or animation event right now... so dont take hits
            if (rootMotion.CutsceneMode || dead || Time.time < ImunityExpireTime || an == null)
            {
                return;
            }

            //Defesa frontal
            if (defendingForward && (facingRight == agressorOnRight)) { return; }
            
            float DPS = Agressor.DamageValue * Agressor.DamageMultiplier;
            damage.life -= DPS;

            // The cast truncates toward zero, so 12.5 damage shows as " - 12" while life loses
            // 12.5.
            TextPopUp.Create(damageCounterTextPopUp, transform.position, " - " + (int)DPS);

            // Zero counts as death, so damage that leaves exactly zero life takes the else branch.
            if (damage.life > 0)
            {
                // The animator speed is forced back to 1 before the hurt state plays.
                an.speed = 1;
                // Set on every surviving hit, even without a stun duration.
                stunned = true;

                if (damage._DamageAnimationType == Damage.DamageAnimationType.Animator)
                { CrossFade(damage.DamageAnimation, 0f, 0, 0f); }

                // Each qualifying hit starts another flash coroutine, alongside any that is
                // already running.
                if (damage.FlickBySeconds != 0)
                { StartCoroutine(ColorFlickCo()); }


                // A percent chance: with 30, Random.Range(0, 100.01) falls below 30 about 30% of
                // the time, and then Flip(agressorOnRight) turns the character toward the
                // aggressor.
                if (damage.FlipWhenTakingDamage > 0)
                {
                    if (UnityEngine.Random.Range(0f, 100.01f) < damage.FlipWhenTakingDamage)
                        { Flip(agressorOnRight); }
                }

                //stun
                if (damage.StunnedDuration != 0 || Agressor.additionalStun != 0)
                {
                    // Both StunExpirationTime and the delayed reset of stunned wait StunnedDuration
                    // plus additionalStun.
                    StunExpirationTime = Time.time + damage.StunnedDuration + Agressor.additionalStun;
                    stunned = true;
                    MonobehaviourMethods.DelayedCall(this, () => stunned = false, damage.StunnedDuration + Agressor.additionalStun);
                    an.CrossFade(idle.IdleAnimation, 0);

                    // Stun switches root motion off, so FixedUpdate goes back to running the stun
                    // timer.
                    if (rootMotion.UseRootMotion)
                    {
                        //disable RootMotion
                        DisableRootMotion();
                    }
                }
                
                if (Agressor.DragForce != Vector2.zero)
                {
                    // The knockback mirrors DragForce.x by the aggressor's side. A DragForce of
                    // (4,2) with multiplier 1.5 gives (6,3) when the aggressor is on the right and
                    // (-6,3) when it is on the left.
                    velocity = new Vector2(agressorOnRight ? Agressor.DragForce.x : -Agressor.DragForce.x, Agressor.DragForce.y) * damage.DragMultiplierOnDamage;
                }

                if (damage.HurtSfx != null)
                {
                    AudioSingleton.instance.PlaySFX(damage.HurtSfx, transform.position);
                }
            }
            else
            {
                if (damage.DeathSfx != null)
                {
                    // The death sound plays at the camera's position rather than the character's,
                    // at DeathSfxVolume.
                    AudioSingleton.instance.PlaySFX(damage.DeathSfx, GameManager.instance.Camera.transform.position, damage.DeathSfxVolume);
                }

                Flip(agressorOnRight);
                Die(agressorOnRight);

                // Loot drops only if the aggressor also has an AttackCollider. The explicit cast
                // of its Character throws InvalidCastException if it is not a
                // CharacterController2D.
                if (damage.lotInstantiator != null)
                {
                    var attackcollider = Agressor.GetComponent<AttackCollider>();
                    if (attackcollider != null)
                    {
                        damage.lotInstantiator.InstantiateRandomLots((CharacterController2D)attackcollider.Character);
                    }
                }
            }
        }

        
        /// <summary>
        /// ImunityExpireTime is set when this coroutine starts, not when the hit lands. The loop
        /// alternates alpha between 1 and 0, starting visible, on the root renderer and every
        /// cached child. At the end it puts back originalColor on all of them.
        /// </summary>
        protected IEnumerator ImmunityFlickCo()
        {
            ImunityExpireTime = Time.time + damage.ImunityDuration;

            float time = damage.ImunityDuration;
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

            // GetComponentsInChildren includes this object's own SpriteRenderer, so the root
            // renderer is set twice on each pass.
            if (allSpriteRenderers == null)
            { allSpriteRenderers = GetComponentsInChildren<SpriteRenderer>(); originalColor = spriteRenderer.color; }

            bool transparent = false;

            while (time > 0)
            {
                time -= Time.deltaTime;

                var color = spriteRenderer.color;
                if (transparent)
                {
                    transparent = false;
                    color.a = 0;
                }
                else
                {
                    transparent = true;
                    color.a = 1;
                }

                spriteRenderer.color = color;

                for (int i = 0; i < allSpriteRenderers.Length; i++)
                { if (allSpriteRenderers[i] != null) allSpriteRenderers[i].color = color; }

                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }

            for (int i = 0; i < allSpriteRenderers.Length; i++)
            { if (allSpriteRenderers[i] != null) allSpriteRenderers[i].color = originalColor; }

            spriteRenderer.color = originalColor;
        }

        /// <summary>
        /// Pulses the material tint of the root and child renderers between originalColor and a
        /// bright red for FlickBySeconds. It then sets them all to white and, if ImunityDuration is
        /// positive, starts immunity.
        /// </summary>
        protected IEnumerator ColorFlickCo()
        {
            flicking = true;
            float time = damage.FlickBySeconds;
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

            if (allSpriteRenderers == null)
            { allSpriteRenderers = GetComponentsInChildren<SpriteRenderer>(); originalColor = spriteRenderer.color; }

            var transitionalColor = Color.white;
            // The red value of 2 is above 1, which makes the tint extra bright; the three-argument
            // Color constructor sets alpha to 1.
            var targetColor = new Color(2, .5f, .5f);
            var flickSpeed = 25f;
            var increasse = true;
            var redIntensity = 0f;
            while (time > 0)
            {
                time -= Time.deltaTime;
                if (increasse)
                {
                    // Mathf.Lerp clamps t to the range 0 to 1. At 60 fps each pass adds about
                    // 0.42, giving 0.42, 0.83 and then a raw 1.25 drawn as full tint, after which
                    // the value heads back down.
                    redIntensity += Time.deltaTime * flickSpeed;
                }
                else
                {
                    redIntensity -= Time.deltaTime * flickSpeed;
                }

                transitionalColor.r = Mathf.Lerp(originalColor.r, targetColor.r, redIntensity);
                transitionalColor.g = Mathf.Lerp(originalColor.g, targetColor.g, redIntensity);
                transitionalColor.b = Mathf.Lerp(originalColor.b, targetColor.b, redIntensity);
                transitionalColor.a = Mathf.Lerp(originalColor.a, targetColor.a, redIntensity);

                if (redIntensity >= 1f)
                {
                    increasse = false;
                }
                else if (redIntensity <= 0f)
                {
                    increasse = true;
                }

                spriteRenderer.material.color = transitionalColor;
                for (int i = 0; i < allSpriteRenderers.Length; i++)
                {
                    // A child renderer that has been destroyed is skipped.
                    if (allSpriteRenderers[i] == null)
                    {
                        continue;
                    }
                    allSpriteRenderers[i].material.color = transitionalColor;
                }

                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();

            }
            // The material tint goes back to white, the neutral multiplier, not to originalColor,
            // which holds the sprite color.
            spriteRenderer.material.color = Color.white;
            for (int i = 0; i < allSpriteRenderers.Length; i++)
            { if (allSpriteRenderers[i] != null) allSpriteRenderers[i].material.color = Color.white; }
            flicking = false;

            // Die's default path also starts this coroutine, so a death that way is followed by
            // immunity blinking when ImunityDuration is above zero.
            if (damage.ImunityDuration > 0)
            {
                StartCoroutine(ImmunityFlickCo());
            }
        }

        /// <summary>
        /// Odd negative values count too: -3 % 2 is -1, which is not 0.
        /// </summary>
        private static bool IsOdd(int value)
        {
            return !((value % 2) == 0);
        }

        /// <summary>
        /// Reloads the active scene by name, which resets every object in it.
        /// </summary>
        public void CommunicateDeath()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Sets dead only after the death effects are in place; from then on, FixedUpdate skips
        /// stun handling and TakeDamage ignores hits. The Animator variant keeps physics and
        /// colliders running, while the default variant switches them off.
        /// </summary>
        public virtual void Die(bool agressorOnRight = true)
        {
            if (damage.disableRootMotionOnDie == true)
            {
                //disable RootMotion
                DisableRootMotion();
            }

            if (damage._DeathAnimationType == Damage.DeathAnimationType.Animator)
            {
                an.speed = 1;
                CrossFade(damage.DeathAnimation, 0f);
                //Mirror Spping speed considering facing right
                if (damage.SpeedWhenDying != Vector2.zero)
                {
                    // SpeedWhenDying is mirrored by the aggressor's side. The default (-5,12)
                    // stays (-5,12) when the aggressor is on the right and becomes (5,12) when it
                    // is on the left.
                    velocity = new Vector2(agressorOnRight ? damage.SpeedWhenDying.x : -damage.SpeedWhenDying.x, damage.SpeedWhenDying.y);
                }
            }
            else //Default death - flick and fall
            {
                // This path always switches off root motion, whatever disableRootMotionOnDie says.
                DisableRootMotion();

                StartCoroutine(ColorFlickCo());
                // With the animator off, OnAnimatorMove no longer supplies root motion deltas.
                an.enabled = false;
                // Only colliders on this GameObject are switched off; child objects keep theirs.
                var cds = GetComponents<Collider2D>();
                foreach (var collider in cds)
                {
                    collider.enabled = false;
                }

                if (damage.SpeedWhenDying != Vector2.zero)
                {
                    velocity = new Vector2(agressorOnRight ? damage.SpeedWhenDying.x : -damage.SpeedWhenDying.x, damage.SpeedWhenDying.y);
                }
            }
            
            dead = true;
            Debug.Log("Die");
        }

        /// <summary>
        /// Waits 0.2 s, reads the clip on layer 0, then waits its length minus 0.23 s; a 1.0 s clip
        /// means 0.2 s and then 0.77 s. The [0] index throws if layer 0 has no clip.
        /// </summary>
        private IEnumerator DieCo()
        {
            yield return new WaitForSeconds(.2f);
            var _AnimationClip = an.GetCurrentAnimatorClipInfo(0)[0];
            yield return new WaitForSeconds(_AnimationClip.clip.length - .2f - .03f);
        }

        /// <summary>
        /// Root motion is switched off first so any gravity it zeroed comes back; then Start caches
        /// again and returns to idle, and then the checkpoint restart runs.
        /// </summary>
        private void Ressurect()
        {
            DisableRootMotion();
            Start();
            CheckPoint.LastCheckpoint.RestartFromCheckpoint();
        }
        /// <summary>
        /// Reloads the current level by index through the legacy Application.LoadLevel API.
        /// </summary>
        public void Restart()
        {
            Application.LoadLevel(Application.loadedLevel);
        }

        public virtual void RewardExperience(float Xp, Vector3 position)
        {
        }

        /// <summary>
        /// Any nonzero value switches cutscene mode on. An int parameter can be set from an
        /// Animation Event. Idle plays in both cases unless the character is dead.
        /// </summary>
        public virtual void EnableCutsceneMode(int enable)
        {
            rootMotion.CutsceneMode = (enable == 0) ? false : true;

            if (!dead)
            { CrossFade(idle.IdleAnimation, 0); }
        }

        public virtual void DestroyIt()
        {
            Destroy(gameObject);
        }

        //Forças constantes no eixo X ou Y negativas
        public virtual void AddForceX(float X)
        {
            // The force points in the facing direction, so X = 5 facing left pushes by -5. The
            // default ForceMode2D.Force means the result depends on mass.
            rb.AddForce(new Vector2((facingRight ? X : -X), 0));
        }

        public virtual void AddForceY(float Y)
        {
            rb.AddForce(new Vector2(0, Y));
        }


        //Forças velocity no eixo X ou Y
        public virtual void SetVelocityX(float X)
        {
            velocity = new Vector2((facingRight ? X : -X), 0);
        }

        public virtual void SetVelocityY(float Y)
        {
            velocity = new Vector2(rb.velocity.x, Y);
        }
        public void EnableForwardDefense()
        {//somente este frame, ativa na animação.
            defendingForward = true;
        }
        public void DisableForwardDefense()
        {
            defendingForward = false;
        }

        /// <summary>
        /// Gravity is saved and zeroed only when root motion goes from off to on, so a second call
        /// cannot overwrite _gravityScaleBk with 0. Velocity is cleared so physics momentum does
        /// not add to the animator's motion.
        /// </summary>
        public virtual void EnableRootMotion()
        {
            if (!rootMotion.UseRootMotion && rootMotion.disableGravityOnRootMotion)
            {
                _gravityScaleBk = rb.gravityScale;
                rb.gravityScale = 0;
            }

            rootMotion.UseRootMotion = true;
            rootMotion.rotation = true;
            rootMotion.position = true;
            velocity = Vector2.zero;
            if (logRootMotion) { Debug.Log(gameObject.name + ".RootMotion = true"); }
        }

        public virtual void DisableRootMotion()
        {
            // Gravity is put back only if root motion was on and EnableRootMotion turned it off,
            // and the check runs before the flag is cleared. Root motion turned on by
            // EnableRootMotionRotation or the inspector keeps its gravity, and calling this twice
            // never writes a stale backup.
            if (rootMotion.UseRootMotion && rootMotion.disableGravityOnRootMotion && rb.gravityScale == 0)
            {
                rb.gravityScale = _gravityScaleBk;
            }

            rootMotion.UseRootMotion = false;
            if (logRootMotion) { Debug.Log(gameObject.name + ".RootMotion = false"); }
        }

        /// <summary>
        /// Switches on root motion for rotation only and leaves gravity and velocity alone;
        /// HandleRootMotion still rotates but skips MovePosition.
        /// </summary>
        public void EnableRootMotionRotation()
        {
            rootMotion.UseRootMotion = true;
            rootMotion.rotation = true;
            rootMotion.position = false;
            if (logRootMotion) { Debug.Log(gameObject.name + ".RootMotion = true (only rotation)"); }
        }
        public virtual void DisableKinematic()
        {
            rb.isKinematic = false;
        }
        /// <summary>
        /// Adds this animator update's motion to the pending deltas, which can build up over
        /// several frames before the next physics step. Dividing by a negative X scale flips the X
        /// delta: deltaPosition (0.2,0) at scale (-2,1) adds (-0.1,0). Facing left inverts the
        /// rotation to mirror the turn.
        /// </summary>
        public void OnAnimatorMove()
        {
            if (rootMotion.UseRootMotion)
            {
                var d = an.deltaPosition;
                d.x /= transform.localScale.x;
                d.y /= transform.localScale.y;
                if (facingRight)
                {
                    DeltaRotation *= an.deltaRotation;
                    DeltaPosition += d;
                }
                else
                {
                    DeltaRotation *= Quaternion.Inverse(an.deltaRotation);
                    DeltaPosition += d;
                }
            }
        }

        /// <summary>
        /// Applies the pending deltas once per physics step and then resets them. Rotation is set
        /// on the transform and position moves through MovePosition; a delta whose flag is off is
        /// discarded, not kept for later.
        /// </summary>
        public virtual void HandleRootMotion()
        {
            if (rootMotion.UseRootMotion)
            {
                Vector2 position = rb.position;
                position += (Vector2)DeltaPosition;
                if (rootMotion.rotation)
                {
                    transform.rotation *= DeltaRotation;
                }
                if (rootMotion.position)
                {
                    rb.MovePosition(position);
                }

                DeltaPosition = Vector3.zero;
                DeltaRotation = Quaternion.identity;
            }
        }

        /// <summary>
        /// IdleAnimation is the state that Start, HandleDamage, the stun branch and
        /// EnableCutsceneMode cross-fade to.
        /// </summary>
        [System.Serializable]
        public class Idle
        {
            [AnimatorStatesDropdown(0)]
            public string IdleAnimation;
            [ReadOnlyInPlayMode]
            public float CurrentStateTime;
        }

        /// <summary>
        /// life is the live health that TakeDamage lowers. Start does not reset it, so a re-enabled
        /// character keeps the life it had left.
        /// </summary>
        [System.Serializable]
        public class Damage
        {
            [AnimatorStatesDropdown(0)]
            public string DamageAnimation;
            [AnimatorGetStateLength("DamageAnimation")]
            public float DamageDuration;
            public float StunnedDuration;
            /// <summary>
            /// Seconds of hit immunity once a stun ends or a flash finishes; 0 turns it off.
            /// </summary>
            public float ImunityDuration;
            public float DragMultiplierOnDamage;
            [AnimatorStatesDropdown(0)]
            public string DeathAnimation;
            [AnimatorGetStateLength("DeathAnimation")]
            public float DeathDuration;
            public bool disableRootMotionOnDie;

            [Header("Health")]
            public float life = 100;
            public float MaxLife = 100;

            [Space(16)]
            [Header("Animation")]
            public DamageAnimationType _DamageAnimationType = DamageAnimationType.OnlyFlick;
            /// <summary>
            /// Length of the hurt flash in seconds; 0 skips it.
            /// </summary>
            public float FlickBySeconds = 0.5f;
            public DeathAnimationType _DeathAnimationType = DeathAnimationType.OnlyFlickAndFall;
            public Vector2 SpeedWhenDying = new Vector2(-5, 12);

            [Space(16)]
            [Header("Sfx")]
            public AudioClip[] HurtSfx;
            [Range(0, 1)]
            public float HurtSfxVolume = 1;
            public AudioClip DeathSfx;
            [Range(0, 1)]
            public float DeathSfxVolume = 1;

            [Space(16)]
            [Header("Misc")]
            [Range(0, 100f)]
            public float FlipWhenTakingDamage = 0;

            public LotInstantiator lotInstantiator;


            public enum DamageAnimationType
            {
                Animator, OnlyFlick,
            }

            public enum DeathAnimationType
            {
                Animator, OnlyFlickAndFall,
            }
        }
        /// <summary>
        /// UseRootMotion decides whether FixedUpdate runs root motion or the stun and idle logic;
        /// rotation and position choose which deltas HandleRootMotion applies.
        /// </summary>
        [System.Serializable]
        public class RootMotion
        {
            public bool UseRootMotion;
            [ReadOnlyInPlayMode]
            public bool CutsceneMode;
            /// <summary>
            /// When true, EnableRootMotion zeroes gravity and DisableRootMotion restores it.
            /// </summary>
            public bool disableGravityOnRootMotion = true;
            [ReadOnlyInPlayMode]
            public bool rotation = true;
            [ReadOnlyInPlayMode]
            public bool position = true;
        }
        [System.Serializable]
        public class LDebug
        {
            public bool logRigidbody;
            public bool logAnimator;
            public bool logRootMotion;
            public bool logMoves;
            public bool pauseOnStartMove;
            public bool logFunctionCalls;

            public bool HilightOverlapAreas;
            public bool flipLog;

            public bool screenLog;
        }
    }
}
