/*
 * Drives a walking enemy that chases the player and plays attack moves chosen from a configurable
 * table. Each frame, HandleTimeCounters refreshes the stun, move and pursuit flags from absolute
 * expiry times. ScanPlayer then starts or extends a pursuit, HandleFlipToPlayer turns toward the
 * target, and HandleMoves either starts a starter move or forwards from the current move into a
 * follow-up inside a time window. Only after that does the walking logic run. Forward links name
 * their target move, and Start resolves those names to array indices once. Root motion is applied
 * in FixedUpdate, and Update does not return early while it is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DrareTor;

namespace DrareTor{
    public class PursuerAttackerEnemy : WalkerEnemy {
        public Pursuit _pursuit;
        [Serializable]public class Pursuit
        {
            public LayerMask TargetLayer;
            /// <summary>
            /// When false, no scanning happens, stun and damage no longer start a pursuit, and
            /// HandleTimeCounters leaves Porsuiting untouched.
            /// </summary>
            public bool pursuit = true;
            public float RunSpeed = 5;
            /// <summary>
            /// Used as the Lerp factor per second while running: at 20 with a 0.016 s frame, the
            /// speed closes 32% of the gap to RunSpeed each frame.
            /// </summary>
            public float RunAceleration = 20;
            /// <summary>
            /// Seconds a pursuit lasts after its last refresh by StartPorsuit.
            /// </summary>
            public float Duration = 5;

            /// <summary>
            /// When set, HandleWalk stops chasing while this enemy and the target face opposite
            /// ways.
            /// </summary>
            public bool StopWhenFacingPlayer;
            public bool Log;
        }

        /// <summary>
        /// HandleFlipToPlayer turns the enemy around while the target layer is inside this box.
        /// </summary>
        [HideInInspector] public Bounds TurnBackTriggerArea;
        [HideInInspector] public Bounds ViewArea;
        /// <summary>
        /// Set from the player the first time a pursuit starts; HandleWalk reads its facing when
        /// StopWhenFacingPlayer is on.
        /// </summary>
        [ReadOnlyInPlayMode] public CharacterBase targetCharacter;
        [ReadOnlyInPlayMode] public bool Porsuiting;
        [ReadOnlyInPlayMode] public float PorsuitExpireTime;

        /// <summary>
        /// -1 means no move has run yet; otherwise it is an index into moves.
        /// </summary>
        [ReadOnlyInPlayMode] public int currentMove = -1;
        /// <summary>
        /// Array order matters: HandleMoves starts the first starter that passes CheckMove.
        /// </summary>
        public Move[] moves;
        [Serializable]
        public class Move
        {
            /// <summary>
            /// The key that forward links match against; with duplicate names, the lowest index
            /// wins.
            /// </summary>
            public string name;
            public bool disable;

            /// <summary>
            /// Only starters can begin from idle; other moves are reached through another move's
            /// ForwardList.
            /// </summary>
            public bool starter = true;
            /// <summary>
            /// Seconds after the animation ends before the move may run again. With a 1 s animation
            /// and 0.5 fatigue started at t = 10, FatigueExpireTime becomes 11.5.
            /// </summary>
            public float FatigueDuration = .5f;
            [ReadOnlyInPlayMode] public float FatigueExpireTime;

            [Header("Conditions")]
            public StateCondition states;
            [Serializable]
            public class StateCondition
            {
                /// <summary>
                /// Every state is allowed by default, so a new entry is restricted only by the
                /// flags that are later cleared.
                /// </summary>
                public StateCondition()
                {
                    reseted = true;
                    stunned = true;
                    porsuiting = true;
                    notPorsuiting = true;
                    grounded = true;
                    notGrounded = true;
                    ProbabilityPerFrame = 100.0f;
                }

                [HideInInspector]
                public bool reseted;
                /// <summary>
                /// Each flag permits the move in that state. Clearing one makes CheckMove reject
                /// the move while the state holds; for example, porsuiting false blocks it during a
                /// pursuit.
                /// </summary>
                public bool stunned = true;
                public bool porsuiting = true;
                public bool notPorsuiting = true;
                public bool grounded = true;
                public bool notGrounded = true;
                /// <summary>
                /// Percent chance per CheckMove call; the roll fails when it exceeds this value, so
                /// 100 always passes. Because CheckMove runs each frame until a move starts, lower
                /// values delay a move rather than forbid it.
                /// </summary>
                [Range(0, 100)]
                public float ProbabilityPerFrame = 100.0f;
            }
            /// <summary>
            /// Every trigger must be satisfied, and a Negate trigger is satisfied by the target
            /// being absent; an empty array passes.
            /// </summary>
            public TriggerBox[] AreaTriggers;

            [Header("Executions")]
            public MoveAnimation animation;

            [Serializable]
            public class forward
            {
                public string ForwardTo;
                [HideInInspector]
                public int ForwardToID;
                /// <summary>
                /// With min 0.2, max 0.6 and the move started at t = 10, a forward can happen only
                /// while 10.2 &lt; Time.time &lt; 10.6.
                /// </summary>
                public float minTimeToForward;
                public float maxTimeToForward;
                [HideInInspector]
                public float MinTimeToForwardExpireTime;
                [HideInInspector]
                public float MaxTimeToForwardExpireTime;
            }
            public forward[] ForwardList;

            /// <summary>
            /// Invoked in array order each time the move starts.
            /// </summary>
            public CallFunction[] CallFunctions;

        }

        /// <summary>
        /// True while Time.time is before MoveExpirationTime; it blocks walking and flipping.
        /// </summary>
        [ReadOnlyInPlayMode] public bool OnMove;
        /// <summary>
        /// Set by StopMove when a forward window of the ended move is still open, so HandleMoves
        /// tries forwards before starters.
        /// </summary>
        bool checkRemaingForwards;
        float remanescentForwardsExpireTime;
        List<Move.forward> remaingForwardsToCheck;
        [ReadOnlyInPlayMode] public float MoveExpirationTime;
        /// <summary>
        /// Copy of the running move's fatigue expiry; a pursuing enemy stands still until it
        /// passes.
        /// </summary>
        [ReadOnlyInPlayMode] public float CurrentMoveFatigueExpireTime;
        /// <summary>
        /// End of the cooldown used by HandleFlipToPlayer.
        /// </summary>
        float BlockFlipExpireTime;

        public override void Start()
        {
            // The base runs first, and the moves are then linked by name.
            base.Start();
            InitializeMoves();
        }

        /// <summary>
        /// Empty override: no base OnEnable logic runs for this enemy.
        /// </summary>
        public override void OnEnable()
        {
        }

        /// <summary>
        /// Resolves each ForwardTo name to an index by linear search. For example, moves Slash and
        /// Kick, with Slash forwarding to Kick, give ForwardToID 1.
        /// </summary>
        void InitializeMoves()
        {
            for (int i = 0; i < moves.Length; i++)
            {
                for (int c = 0; c < moves[i].ForwardList.Length; c++)
                {
                    moves[i].ForwardList[c].ForwardToID = -1;
                    for (int n = 0; n < moves.Length; n++)
                    {
                        if (moves[i].ForwardList[c].ForwardTo == moves[n].name)
                        {
                            moves[i].ForwardList[c].ForwardToID = n;
                            break;
                        }
                    }
                }
            }
        }

        public override void FixedUpdate()
        {
            if (rootMotion.UseRootMotion)
            {
                HandleRootMotion();
            }
        }
        // Update is called once per frame
        public override void Update()
        {
            // The order matters. Counters refresh the flags first, a pursuit started by ScanPlayer
            // can flip the enemy in the same frame, and a move started in HandleMoves sets OnMove
            // so HandleWalk skips this frame.
            if (dead || rootMotion.CutsceneMode)
            {
                return;
            }

            HandleTimeCounters();

            if (_pursuit.pursuit)
            {
                ScanPlayer();
            }

            HandleFlipToPlayer();

            HandleMoves();
            HandleGroundAndWallDetection();
            HandleAbyssDetection();
            HandleWalk();
        }

        protected override void HandleTimeCounters()
        {
            // Being stunned keeps refreshing a pursuit, so a hit enemy chases for Duration seconds
            // after the stun ends.
            if (Time.time < StunExpirationTime)
            {
                stunned = true;

                if (_pursuit.pursuit)
                {
                    StartPorsuit();
                }
            }
            else if (grounded && Time.time > StunnedExpirationTime)
            {
                // The stun flag is cleared only once the enemy is grounded and past
                // StunnedExpirationTime, so an airborne enemy stays stunned.
                stunned = false;
            }

            if (Time.time < MoveExpirationTime)
            {
                OnMove = true;
            }
            else
            {
                // Detects the frame the move ends, so StopMove runs once per move.
                if (OnMove)
                {
                    StopMove();
                }

                OnMove = false;
            }

            if (_pursuit.pursuit)
            {
                if (Time.time < PorsuitExpireTime)
                {
                    Porsuiting = true;
                }
                else
                {
                    if (Porsuiting)
                    {
                        if (_pursuit.Log)
                        {
                            print("StartPorsuit()");
                        }
                    }
                    Porsuiting = false;
                }
            }
        }

        /// <summary>
        /// Refreshed every frame the target is in ViewArea, so a pursuit ends Duration seconds
        /// after the target was last seen there.
        /// </summary>
        public virtual void ScanPlayer()
        {
            if(CheckTrigger(ViewArea, _pursuit.TargetLayer, Color.magenta))
            {
                StartPorsuit();
            }
        }

        void StartPorsuit()
        {
            // The target is looked up only when a pursuit begins; an ongoing pursuit keeps its
            // target.
            if(!Porsuiting)
            {
                var targetCharacter = GameManager.instance.Player.GetComponent<CharacterBase>();
                if (targetCharacter != null)
                {
                    this.targetCharacter = targetCharacter;
                }

                if (_pursuit.Log)
                {
                    print("StartPorsuit()");
                }
            }

            // The expiry is pushed out on every call; for example, Duration 5 at t = 12 gives 17.
            PorsuitExpireTime = Time.time + _pursuit.Duration;
            Porsuiting = true;
        }

        /// <summary>
        /// Tries the current move's links in order and starts the first one whose window is open
        /// and whose target passes CheckMove, including that target's own fatigue. It needs
        /// currentMove to be set, and both callers reach it only after a move has started.
        /// </summary>
        bool CheckListToForward()
        {
            Move.forward[] mf = moves[currentMove].ForwardList;
            for (int f = 0; f < mf.Length; f++)
            {
                if (mf[f].ForwardToID != -1)
                {
                    // Both window bounds are exclusive.
                    if (Time.time > mf[f].MinTimeToForwardExpireTime)
                    {
                        if (Time.time < mf[f].MaxTimeToForwardExpireTime)
                        {
                            Move move = moves[mf[f].ForwardToID];
                            if (CheckMove(move))
                            {
                                if (logMoves)
                                    Debug.Log(moves[currentMove].name + " forwards to: " + move.name + " time:" + Time.time);
                                currentMove = mf[f].ForwardToID;
                                StartMove(move);

                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        public virtual void HandleMoves()
        {
            // When idle and past the current move's fatigue, forwards are tried first and then
            // starters; the 0.001 margin lets an exact match pass. Otherwise only forwards are
            // checked, so combos can chain in the middle of an animation or during fatigue.
            if (OnMove == false && (currentMove == -1 || Time.time > moves[currentMove].FatigueExpireTime - 0.001f))
            {
                if (checkRemaingForwards)
                {
                    if (CheckListToForward())
                    {
                        return;
                    }
                }

                for (int i = 0; i < moves.Length; i++)
                {
                    if (moves[i].starter)
                    {
                        if (CheckMove(moves[i]))
                        {
                            currentMove = i;

                            StartMove(moves[i]);

                            break;
                        }
                    }
                }
            }
            else
            {
                CheckListToForward();
            }
        }

        public virtual void StartMove(Move move)
        {
            if (logMoves)
            {
                Debug.Log("StartMove(" + move.name + ")");
            }

            OnMove = true;

            // A disabled animation gives zero length, so the move ends at the next counter update
            // but still incurs fatigue. For example, t = 10, duration 0.8 and fatigue 0.5 give an
            // end at 10.8 and rest at 11.3.
            MoveExpirationTime = Time.time + (move.animation.enable ? move.animation.duration : 0f);
            move.FatigueExpireTime = MoveExpirationTime + move.FatigueDuration;
            CurrentMoveFatigueExpireTime = move.FatigueExpireTime;
            for (int i = 0; i < move.ForwardList.Length; i++)
            {
                // Windows are stored as absolute times measured from this start.
                move.ForwardList[i].MinTimeToForwardExpireTime = Time.time + move.ForwardList[i].minTimeToForward;
                move.ForwardList[i].MaxTimeToForwardExpireTime = Time.time + move.ForwardList[i].maxTimeToForward;
            }

            if (move.animation.enable)
            {
                if (move.animation.reset)
                {
                    CrossFade(move.animation.Name, 0, 0, 0);
                }
                else
                {
                    CrossFade(move.animation.Name, 0);
                }
            }

            if (move.CallFunctions.Length > 0)
            {
                for (int i = 0; i < move.CallFunctions.Length; i++)
                {
                    move.CallFunctions[i].Call(logFunctionCalls);
                }
            }

            // Each move sets root motion explicitly, so a previous move's setting does not carry
            // over.
            if (move.animation.useRootMotion)
            {
                EnableRootMotion();
            }
            else
            {
                DisableRootMotion();
            }

            if (pauseOnStartMove)
            {
                // Debug.Break pauses the editor so a move's first frame can be inspected.
                Debug.Break();
            }
        }

        private void StopMove()
        {
            // Runs once when OnMove drops, while currentMove is still the ending move.
            if (logMoves)
                Debug.Log("Stop move: " + moves[currentMove].name);

            if (moves[currentMove].animation.useRootMotion)
            {
                DisableRootMotion();
            }

            for (int f = 0; f < moves[currentMove].ForwardList.Length; f++)
            {
                if(Time.time < moves[currentMove].ForwardList[f].MaxTimeToForwardExpireTime)
                {
                    checkRemaingForwards = true;
                    // The expiry is already an absolute time, so the latest one is kept as it is.
                    float candidateExpireTime = moves[currentMove].ForwardList[f].MaxTimeToForwardExpireTime;
                    if (candidateExpireTime > remanescentForwardsExpireTime)
                    {
                        remanescentForwardsExpireTime = candidateExpireTime;
                    }
                }
            }
        }

        public virtual bool CheckMove(Move move)
        {
            // Filters in order: disabled, state flags, fatigue, random roll, area triggers. The
            // roll is drawn before the triggers are tested.
            if (move.disable)
            {
                return false;
            }

            // Each clause rejects the move when the enemy is in a state whose flag is cleared.
            if (!move.states.porsuiting && Porsuiting || !move.states.notPorsuiting && !Porsuiting || 
                !move.states.grounded && grounded || !move.states.notGrounded && !grounded ||  
                !move.states.stunned && stunned)
            {
                return false;
            }

            if (Time.time < move.FatigueExpireTime)
            {
                return false;
            }

            if (UnityEngine.Random.Range(0, 100f) > move.states.ProbabilityPerFrame)
            {
                return false;
            }

            // Counts satisfied triggers; a Negate trigger counts when its box holds nothing on the
            // target layer.
            int c = 0;
            for (int i = 0; i < move.AreaTriggers.Length; i++)
            {
                if (CheckTrigger(move.AreaTriggers[i].Bounds, move.AreaTriggers[i].TargetLayer, move.AreaTriggers[i].TriggerColor))
                {
                    if (!move.AreaTriggers[i].Negate)
                    {
                        c++;
                    }
                }
                else
                {
                    if (move.AreaTriggers[i].Negate)
                    {
                        c++;
                    }
                }
            }

            return c == move.AreaTriggers.Length;
        }

        public virtual void HandleFlipToPlayer()
        {
            // Flips only mid-pursuit and outside moves and stun, at most once per 0.2 s, so the
            // enemy cannot turn every frame while the target stays in the area.
            if (!Porsuiting || OnMove || stunned || Time.time < BlockFlipExpireTime)
            {
                return;
            }

            if (CheckTrigger(TurnBackTriggerArea, _pursuit.TargetLayer, Color.yellow))
            {
                Flip(!facingRight);
                BlockFlipExpireTime = Time.time + .2f;
            }
        }

        protected override void HandleWalk()
        {
            // && binds tighter than ||, so stun blocks walking only when WalkOnDamage is off.
            if (walk.disable ||  OnMove || stunned && !walk.WalkOnDamage)
            {
                return;
            }

            if (grounded)
            {
                if (Porsuiting)
                {
                    // A pursuing enemy halts at walls and abysses, during move fatigue, or when
                    // facing the target with StopWhenFacingPlayer on. It eases toward zero rather
                    // than stopping at once.
                    if (FacingWall || facingAbyss || Time.time < CurrentMoveFatigueExpireTime || 
                        (_pursuit.StopWhenFacingPlayer && facingRight != targetCharacter.facingRight))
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
                    // On patrol, a wall always turns the enemy, and an abyss turns it with the
                    // WhenFacingTheAbyss percent chance per frame.
                    if (FacingWall || (facingAbyss && UnityEngine.Random.Range(0, 100.1f) < flip.WhenFacingTheAbyss))
                    {
                        Flip(!facingRight);
                    }

                    velocity = new Vector2(Mathf.Lerp(velocity.x, facingRight ? walk.WalkSpeed : -walk.WalkSpeed, walk.WalkAceleration * Time.deltaTime), velocity.y);
                    CrossFade(walk.WalkAnimation, 0);
                }
            }
            else
            {
                // In the air only the animation changes; velocity is left as it is.
                CrossFade(idle.IdleAnimation, 0);
            }
        }

        public void SetZRotation(float rot)
        {
            // Only z changes; the x and y rotations are kept.
            var euler = transform.eulerAngles;
            euler.z = rot;
            transform.eulerAngles = euler;
        }

        public override void TakeDamage(EnemyAIAttackCollider Agressor, bool agressorOnRight)
        {
            // A cutscene, death, an active immunity window or a null an each make the enemy ignore
            // the hit entirely, base damage included.
            if (rootMotion.CutsceneMode)
            {
                return;
            }

            if (dead)
            {
                return;
            }

            if (Time.time < ImunityExpireTime)
            {
                return;
            }

            if (an == null)
            {
                return;
            }

            base.TakeDamage(Agressor, agressorOnRight);

            // A hit starts or extends a pursuit even when the target is outside ViewArea.
            if (_pursuit.pursuit)
            {
                StartPorsuit();
            }
        }
    }
}
