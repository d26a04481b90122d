/*
 * Drives a player character on top of WalkerBase: it reads input, moves and animates the body,
 * runs jumps, combo moves, charge attacks, special damage effects, death and checkpoint revival.
 * FixedUpdate runs the physics-side steps in a fixed order: timers, ground and wall probes,
 * charge, input, the burning and dizziness overrides of Hor, walking or box pushing, the gravity
 * clamp, jump arcs and air steering. Update handles per-frame button events: jump starts, the
 * Activator, starting and chaining moves, and flipping. The two loops share state through public
 * fields such as Hor, grounded, OnMove, Jumping and JumpCount. Moves form a loop: StartMove sets
 * OnMove and an expiry time, HandleTimeCounters ends the move and calls StopMove to queue open
 * forwards, and HandleMoves consumes that queue. TakeDamage turns tagged hits into coroutines that
 * raise the burning, dizziness, glue, paralysis and slowness flags read by the movement steps.
 */
using DrareTor.PlatformerProject;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Animation = UnityEngine.Animation;

namespace DrareTor
{
    /// <summary>
    /// Player controller. Most public fields are runtime state that the FixedUpdate and Update
    /// steps write and read on every step.
    /// </summary>
    public class CharacterController2D : WalkerBase
    {
        /// <summary>
        /// Horizontal speed carried between fixed steps. HandleDragBox, HandleWalk and
        /// HandleMotionOnAir all feed it through hardApproximation, so ground speed carries into
        /// the air. HandleWalk sets it to zero against a wall.
        /// </summary>
        [ReadOnlyInPlayMode()] public float AccumulatedSpeed;
        /// <summary>
        /// While this is assigned, the attack button press goes to Actuate in Update, and
        /// HandleMoves returns at once, so no move can start.
        /// </summary>
        public Actuable Activator;
        #region WalkBack Declaration
        /// <summary>
        /// Holds the clip HandleWalk plays when the input points away from the facing direction.
        /// </summary>
        [Serializable]
        public class WalkBack
        {
            [AnimatorStatesDropdown(0)]
            public string animation;
        }
        public WalkBack walkBack;
        #endregion

        #region AirMove Declaration
        /// <summary>
        /// Target speed and rates HandleMotionOnAir uses while the body is airborne: acceleration
        /// while Hor is non-zero, deceleration while it is zero.
        /// </summary>
        [Serializable]
        public class AirMove
        {
            public float MotionAccelerationOnAir;
            public float MotionDecelerationOnAir;
            public float MotionSpeedOnAir;
            public AirMove()
            {

            }
        }
        public AirMove airMove;
        #endregion

        #region AttackTimer Declaration
        /// <summary>
        /// HandleFlip refuses to turn until two frame lengths after this time.
        /// </summary>
        [ReadOnlyInPlayMode()] public float AttackExplireTime;
        #endregion

        #region BackToWall Declaration
        /// <summary>
        /// Written each fixed step from the wall area mirrored behind the body. HandleMotionOnAir
        /// stops steering toward a wall at the back.
        /// </summary>
        [ReadOnlyInPlayMode()] public bool backToWall;
        #endregion

        #region Burning damage signalizer Declaration

        /// <summary>
        /// Set while StartBurning runs. With no input, HandleBurning pushes Hor in the facing
        /// direction, and HandleWalk multiplies the walk speed by 1.5.
        /// </summary>
        [ReadOnlyInPlayMode()] public bool burning;
        /// <summary>
        /// HandleTimeCounters keeps onBreakDown true while Time.time is below this.
        /// </summary>
        [ReadOnlyInPlayMode()] public float burningExpiretime;
        #endregion

        #region Move Declaration
        /// <summary>
        /// Index into moves of the last started move. HandleMoves reads its forwards while OnMove
        /// is true, and StopMove queues them when it ends.
        /// </summary>
        [ReadOnlyInPlayMode()] public int currentMove;
        /// <summary>
        /// Every forward input window is measured from this time, both during the move and after it
        /// ends.
        /// </summary>
        [ReadOnlyInPlayMode()] public float CurrentMoveStartTime;
        #endregion

        #region Dizziness damage signalizer Declaration
        /// <summary>
        /// While true, HandleDizziness inverts Hor, so left and right input are swapped.
        /// </summary>
        [ReadOnlyInPlayMode()] public bool Dizziness;
        #endregion

        #region DragBox Declaration
        [ReadOnlyInPlayMode()] public Rigidbody2D dragableBox;
        /// <summary>
        /// Speeds and rates used instead of walking while a box on DraggableBoxLayer sits in the
        /// front detection area.
        /// </summary>
        [Serializable]
        public class DragBox
        {
            
            [AnimatorStatesDropdown(0)] public string Animation;
            public float Aceleration =20;
            public float Deceleration=20;
            public float distanceFromBox = 1;
            /// <summary>
            /// Selects layer 20 only. The same mask is also OR'd into the ground probe, so a box
            /// can be stood on.
            /// </summary>
            public LayerMask DraggableBoxLayer= (LayerMask)(1 << 20);
            public float Speed =5;
        }
        public DragBox dragBox;
        #endregion

        #region Experience Declaration
        [ReadOnlyInPlayMode()] public float Experience;
        #endregion

        /// <summary>
        /// Rewritten by HandleDragBox on each grounded, unstunned step. While it is true,
        /// HandleWalk returns early, so the box speeds replace the walk speeds.
        /// </summary>
        [ReadOnlyInPlayMode()] public bool facingDraggableBox;

        #region Fall declaration
        /// <summary>
        /// Clip for falling and the lower limit that ClampGravity applies to the vertical velocity.
        /// </summary>
        [Serializable]
        public class Fall
        {
            [AnimatorStatesDropdown(0)] public string FallAnimation;
            /// <summary>
            /// With -25, downward speed is capped at 25 units per second. Upward speed is capped
            /// only at 999999.
            /// </summary>
            public float GravitySpeedLimit = -25;
        }
        public Fall fall;
        #endregion

        /// <summary>
        /// Set while StartGlued runs. It freezes walking, jumping and air steering, and Update
        /// stops starting jumps.
        /// </summary>
        [ReadOnlyInPlayMode()] public bool glued;

        #region GrabBoxBool Declaration
        [ReadOnlyInPlayMode()] public bool grabDraggableBox;
        #endregion

        [ReadOnlyInPlayMode()] public float groundJumpBypass;


        #region HoldingJump Declaration
        /// <summary>
        /// True from StartJump until the jump button is released or the rise ends. It selects the
        /// Retention branch of HandleFallAndJump instead of the Desaceleration branch.
        /// </summary>
        [ReadOnlyInPlayMode()] public bool HoldingJump;
        #endregion

        #region jumpAnimationVariant Declaration
        /// <summary>
        /// Chosen at StartJump: false for a jump from the ground, true for a jump in the air.
        /// HandleFallAndJump replays the matching clip while the jump is held.
        /// </summary>
        [ReadOnlyInPlayMode()] public bool UseSecondJumpingAnimation;
        #endregion

        /// <summary>
        /// Horizontal input after ReadInputAxis: -1, 0 or 1. HandleBurning and then HandleDizziness
        /// may change it before movement reads it, and Update's HandleFlip uses the last value from
        /// FixedUpdate.
        /// </summary>
        [ReadOnlyInPlayMode()] public float Hor;
        #region Input Declaration
        /// <summary>
        /// Axis and button names passed to the Unity Input manager.
        /// </summary>
        [Serializable]
        public class LImput
        {
            [InputAxesListDropdown(false)] public string AttackButton;
            [InputAxesListDropdown(false)] public string HorizontalAxis;
            [InputAxesListDropdown(false)] public string JumpButton;
            [InputAxesListDropdown(false)]
            public string VerticalAxis;
            [InputAxesListDropdown(false)]
            public string OneWayDownButton = "Swipe";
        }
        public LImput input;
        #endregion

        #region Intro Declaration
        [Serializable]
        public class Intro
        {
            [AnimatorGetStateLength("IntroAnimation")] public float IntroDuration;
            [AnimatorStatesDropdown(0)] public string IntroAnimation;
        }
        public Intro intro;
        #endregion

        #region Jump Declaration
        /// <summary>
        /// Jump tuning. Force applies to the first jump and SecondForce to every later one, each as
        /// an upward velocity. The Retention values apply while the button is held and the
        /// Desaceleration values after release. NumberOfJumps caps JumpCount, so 0 allows no jumps
        /// and 2 allows one jump in the air.
        /// </summary>
        [Serializable]
        public class Jump
        {
            [AnimatorStatesDropdown(0)] public string Animation;
            public AudioClip JumpSfx;
            [Range(0, 1)] public float JumpSfxVolume = 1;
            /// <summary>
            /// Marks a jump being timed, so the landing branch prints the total once and then
            /// clears it.
            /// </summary>
            [HideInInspector] public bool _JumpingLog;
            public bool logJumpTime;
            /// <summary>
            /// The start time, start height and rise time are filled only when logJumpTime is on,
            /// and are used for the printed timings.
            /// </summary>
            [ReadOnlyInPlayMode()] public float JumpStartTime;
            [ReadOnlyInPlayMode()] public float JumpYStartPosition;
            [ReadOnlyInPlayMode()] public float StartToPeakTime;
            [AnimatorStatesDropdown(0)] public string SecondAnimation;
            [HideInInspector] public bool disableJump = false;
            public float Desaceleration = .2f;
            public float Force= 20.1f;
            /// <summary>
            /// Seconds the body collider ignores a one-way platform after dropping through it. The
            /// value is passed to the IgnoreCollision coroutine.
            /// </summary>
            public float OneWayBypassTime = 0.5f;
            /// <summary>
            /// Layer 19 only. The drop-through probe looks for floors on this mask.
            /// </summary>
            public LayerMask OnewayPlatformLayer = (LayerMask)(1 << 19);
            public float Retention = .5f;
            public float SecondDesaceleration = .2f;
            public float SecondForce=20.4f;
            public float SecondRetention = .45f;
            public int NumberOfJumps;
        }
        public Jump jump;
        #endregion

        #region JumpNumber Declaration
        /// <summary>
        /// Incremented by StartJump, set to 1 by a one-way drop, and reset to 0 on landing. A value
        /// of 1 selects the first-jump constants, and any other value selects the second set.
        /// </summary>
        [ReadOnlyInPlayMode()] public int JumpCount;
        #endregion

        #region Jumping Declaration
        /// <summary>
        /// True while the upward phase of a jump runs. HandleFallAndJump clears it at the peak or
        /// on landing.
        /// </summary>
        [ReadOnlyInPlayMode()] public bool Jumping = false;
        /// <summary>
        /// Time of the last jump start. Both jump entry points wait until 0.2 s after it, so one
        /// press seen by both Update and FixedUpdate starts only one jump. The landing branch also
        /// waits 0.2 s after it.
        /// </summary>
        [ReadOnlyInPlayMode()] public float JumpTime;
        #endregion
        

        #region OneWayByPassing Declaration
        /// <summary>
        /// When true, a jump press with down held still jumps, and the landing branch of
        /// HandleFallAndJump is skipped.
        /// </summary>
        public bool bypassingGround;
        #endregion

        #region LastFrameSpeed Declaration
        /// <summary>
        /// Velocity saved at the end of each jump step. The next step compares it with the current
        /// velocity to measure how much upward speed was lost in between.
        /// </summary>
        [ReadOnlyInPlayMode()] public Vector2 lastFrameSpeed;
        #endregion

        #region Mana Declaration

        /// <summary>
        /// _Mana is checked by CheckMoveToStart, spent by StartMove, and refilled to maxMana on
        /// checkpoint revival.
        /// </summary>
        [Serializable]
        public class Mana
        {
            [Header("Mana")]

            public float _Mana = 20;
            public float maxMana = 20;
        }
        public Mana mana;
        #endregion

        #region PowerUpBool
        public bool hasPowerUp;
        #endregion

        #region MoveExpireTime Declaration
        /// <summary>
        /// Start time plus duration of the current move. HandleTimeCounters keeps OnMove true until
        /// this time passes, then ends the move once.
        /// </summary>
        [ReadOnlyInPlayMode()] public float moveExpirationTime;
        #endregion

        #region last fatigue
        /// <summary>
        /// Fatigue end of the most recently started move. Moves flagged
        /// doesNotInitializeInTheFatigueOfOtherMovements cannot start before this time.
        /// </summary>
        [ReadOnlyInPlayMode()] public float LastFatigue=0;
        #endregion

        #region Move Declaration
        /// <summary>
        /// One entry of the moves table. The array order is the start priority when several moves
        /// qualify in the same frame.
        /// </summary>
        [Serializable]
        public class Move
        {
            [Header("Move")]
            public string name;
            public bool Disable;
            public bool starter;
            public float FatigueDuration;
            [Header("Input")]
            public eventType _eventType;
            [InputAxesListDropdownAttribute(false)] public string button;
            public float ManaCost;
            [AnimatorStatesDropdownAttribute(0)] public string animation;
            /// <summary>
            /// Seconds the move lasts. StartMove uses it for moveExpirationTime and for the
            /// forced-critical window.
            /// </summary>
            [AnimatorGetStateLength("animation")] public float duration;
            /// <summary>
            /// Compared with a roll from Random.Range(0, 99.999f) on every check. 100 always
            /// passes, and 50 passes about half the checks. For a ButtonHold move the roll repeats
            /// on every frame the button is held.
            /// </summary>
            [Range(0, 100.001f)] public float Probability = 100;
            [Header("Area Triggers")]
            public TriggerBox[] AreaTriggers;
            [Header("Forward")]
            public forward[] Forwards;
            [Header("Can be started")]
            public bool grounded;
            public bool notGrounded;
            public AudioClip MoveSfx;
            [Range(0, 1)] public float MoveSfxVolume = 1;
            [Header("Instantiation")]
            public InstantiateUtility.DelayedInstantiate[] Instantiate;
            public misc Misc;
            /// <summary>
            /// Set by StartMove to the end of the move plus FatigueDuration. Example: a 0.5 s move
            /// with 1 s fatigue started at t=10 cannot start again before t=11.5.
            /// </summary>
            [ReadOnlyInPlayMode()] public float MoveFatigueExpirationTime = 0;

            /// <summary>
            /// Maps to Input.GetButtonDown, GetButton and GetButtonUp in CheckMoveToStart.
            /// </summary>
            public enum eventType { ButtonDown, ButtonHold, ButtonUp }

            [Serializable]
            public class misc        
            {
                public bool forceCritical;
                public bool doesNotInitializeInTheFatigueOfOtherMovements;
            }
            [Serializable]
            public class forward
            {
                public string ForwardTo;
                /// <summary>
                /// Filled at Start by SearchMove. It is -1 when ForwardTo names no move, and
                /// HandleMoves skips such links.
                /// </summary>
                [ReadOnlyInPlayMode()] public int forwardToID;
                public float MaxTimeToInput;
                public float MinTimeToForward;
                public float MinTimeToInput;
            }
            [Serializable]
            public class TriggerBox
            {
                [HideInInspector]
                public Bounds Bounds;

                public bool hideHandlers;
                public string name;
                public bool Negate;
                public LayerMask TargetLayer;
                public Color TriggerColor;
            }
        }
        public Move[] moves;
        #endregion

        #region Charge

        /// <summary>
        /// Hold-to-charge attack. Holding Input longer than duration and then releasing it starts
        /// the move named ForwardToMove.
        /// </summary>
        [Serializable]
        public class Charge
        {
            public float duration;
            [NonSerialized]
            public float elapsedTime;
            public string ForwardToMove;
            [InputAxesListDropdown(false)]
            public string Input;
            public ParticleSystem energyParticles;

            /// <summary>
            /// Full emission rate. SetEnergyParticlesIntensity scales it, so 100 at half charge
            /// gives 50.
            /// </summary>
            public int ParticlesEmission = 100;
        }

        public Charge charge;
        #endregion


        #region OnMoveBool Declaration
        /// <summary>
        /// True while burningExpiretime lies ahead. It blocks walking, jumping, air steering,
        /// flipping and jump starts in Update.
        /// </summary>
        [ReadOnlyInPlayMode()] public bool onBreakDown;
        /// <summary>
        /// True while a move plays. Movement code then skips its own animation changes, so the move
        /// clip stays.
        /// </summary>
        [ReadOnlyInPlayMode()] public bool OnMove = false;
        #endregion

        #region StunTimer Declaration
        /// <summary>
        /// While true, both FixedUpdate and Update zero the velocity and return before any movement
        /// or input step.
        /// </summary>
        [ReadOnlyInPlayMode()] public bool Paralysis;
        #endregion

        #region Slowness Declaration
        /// <summary>
        /// Scales the target speeds of walking, box pushing and air steering by
        /// SpeedFactorInSlowness. It takes precedence over the burning speed-up.
        /// </summary>
        [ReadOnlyInPlayMode()] public bool slowness;
        #endregion

        #region Sound SoundGaunlet Declaration
        /// <summary>
        /// An optional attack collider and sprite pair, switched on once by Start.
        /// </summary>
        [Serializable]
        public class SoundGauntlet
        {
            public GameObject AttackCollider;
            public bool Enable;
            public GameObject Sprite;
            public void Initialize()
            {
                // Nothing is activated unless Enable is set and both objects are assigned.
                if (!Enable)
                    return;
                if (AttackCollider && Sprite)
                {
                    AttackCollider.SetActive(true);
                    Sprite.SetActive(true);
                }
            }
        }
        public SoundGauntlet soundGaunlet;
        #endregion

        #region SpecialDamageState Declaration
        /// <summary>
        /// Tags matched against the flags of the attacking collider, and the durations and rates of
        /// the effect coroutines TakeDamage starts.
        /// </summary>
        [Serializable]
        public class SpecialDamageState
        {
            /// <summary>
            /// Life lost per second while burning. StartBurning drains it frame by frame.
            /// </summary>
            public float BurningDamagePerSecond = 1;
            [Header("Damage States")]
            public string BurningDamageTag= "FlameDamage";
            public float BurningDuration = 3;
            public ParticleSystem BurningParticles;
            public float BurningRunSpeed;
            public string DizzinessDamageTag= "Dizziness";
            public float DizzinessDuration = 10;
            public GameObject DizzinessAnimationObject;
            public string GluedDamageTag= "Glue";
            public float GluedDuration;
            /// <summary>
            /// Seconds cut from the glue time for each fixed step in which a key press is seen.
            /// With a 3 s glue and 1 s per press, three quick presses end it almost at once.
            /// </summary>
            public float GluedTimeReductionOnPressAnyKey = 1;
            public float MotionAccelerationOnAir;
            public float MotionDecelerationOnAir;
            public float MotionSpeedOnAir;
            public string ParalysisDamageTag= "Paralysis";
            public float ParalysisDuration = 10;
            public float SlownessDuration = 2;
            /// <summary>
            /// Example: WalkSpeed 5 with factor 0.7 gives a target speed of 3.5.
            /// </summary>
            public float SpeedFactorInSlowness = 0.7f;

            private enum damageType { normal, Glued, Burning, Dizzness, Paralysis }
            
            }
        public SpecialDamageState specialDamageState;
        #endregion

        #region Ressurrection Declaration

        /// <summary>
        /// ressurectionTimesInThisLevel counts calls to CheckToCheckPointAndUseOrRestartLevel.
        /// </summary>
        [Serializable]
        public class Ressurrection
        {
            [ReadOnlyInPlayMode()] public int ressurectionTimesInThisLevel;
            public float cost =8;
            public float costIncreaseRate = 2;
        }

        public Ressurrection ressurrection;
        #endregion

        #region VerticalAxis Declaration
        [ReadOnlyInPlayMode()] public float Ver;
        #endregion

        /// <summary>
        /// Registers this object as the GameManager player before the base setup, then resolves the
        /// combo links. It is also called again on checkpoint revival, which rebuilds the forward
        /// queue and reruns the gauntlet setup.
        /// </summary>
        public override void Start()
        {
            GameManager.instance.Player = this;
            base.Start();
            InitializeMoves();
            soundGaunlet.Initialize();
        }

        /// <summary>
        /// Forwards of the last finished move whose input window is still open. StopMove fills it,
        /// StartMove clears it, and HandleMoves drops expired entries. It is null until Start runs.
        /// </summary>
        List<Move.forward> remaingForwardsToCheck;


        /// <summary>
        /// Turns each forward's ForwardTo name into an index, so HandleMoves compares integers
        /// every frame. When move names repeat, the first match wins.
        /// </summary>
        void InitializeMoves()
        {
            remaingForwardsToCheck = new List<Move.forward>();
            for (int i = 0; i < moves.Length; i++)
            {
                for (int j = 0; j < moves[i].Forwards.Length; j++)
                {
                    moves[i].Forwards[j].forwardToID = SearchMove(moves[i].Forwards[j].ForwardTo);
                }
            }
        }
        /// <summary>
        /// Linear search by name. It returns the first match, or -1 when none matches.
        /// </summary>
        int SearchMove(string name)
        {
            for (int i = 0; i < moves.Length; i++)
            {
                if (moves[i].name == name)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// A root-motion step bypasses everything, even the dead check. Timers run before the
        /// paralysis exit, so effects still expire while paralysed. Ground detection must come
        /// before walking and jumping, which read grounded. Input must be read before HandleBurning
        /// and HandleDizziness, or their changes to Hor would be overwritten.
        /// </summary>
        public override void FixedUpdate()
        {
            // ScreenLog follows debug.screenLog during the step and is set to the opposite value
            // when the step returns normally.
            ScreenLog.enableCurrentLog = debug.screenLog;
            if (rootMotion.UseRootMotion)
            {
                HandleRootMotion();
                return;
            }
            if (dead||rootMotion.CutsceneMode)
                return;
            HandleTimeCounters();
            if (Paralysis)
            {
                velocity = Vector2.zero;
                return;
            }
            HandleGroundAndWallDetection();
            HandleOneWayGroundByPass();
            HandleCharge();
            ReadInputAxis();
            HandleBurning();
            HandleDizziness();
            // A running move keeps its animation: the idle pose is asked for only outside moves.
            if (!OnMove)
                HandleDamage();
            HandleDragBox();
            HandleWalk();
            ClampGravity();
            HandleFallAndJump();
            HandleMotionOnAir();
            ScreenLog.enableCurrentLog = !debug.screenLog;

        }
        /// <summary>
        /// Handles inputs that Unity reports for one frame only, such as GetButtonDown, because
        /// FixedUpdate may run zero or several times in a frame and miss them. A timeScale of 0
        /// stops this loop while the game is paused.
        /// </summary>
        void Update()
        {
            ScreenLog.enableCurrentLog = debug.screenLog;
            if (dead||Time.timeScale ==0 || rootMotion.CutsceneMode||rootMotion.UseRootMotion)
                return;
            if (Paralysis)
            {
                velocity = Vector2.zero;
                return;
            }
            // Jump starts wait 0.2 s after the last jump and are refused while glued, stunned or
            // burning.
            if (Time.time > JumpTime + 0.2f && !glued && !stunned && !onBreakDown)
            {
                CheckToStartJumpOnUpdate();
            }

            // The attack press is handed to the Activator instead of the move system, which
            // HandleMoves also skips while one is set.
            if (Activator != null && Input.GetButtonDown(input.AttackButton))
            {
                Activator.Actuate();
            }
            HandleOneWayGroundByPass();
            HandleMoves();

            HandleFlip();
            ScreenLog.enableCurrentLog = !debug.screenLog;
        }

        /// <summary>
        /// Three cases run on each fixed step. Release after the full duration starts ForwardToMove
        /// and resets the charge. Holding adds time and scales the particles. Neither resets the
        /// charge. Example: with a duration of 1, holding 0.5 s gives intensity 0.5. A release at
        /// 0.8 s starts nothing, and the next step finds the button up and resets. The move is
        /// started directly, so CheckMoveToStart's grounded, fatigue, disable and mana checks are
        /// skipped, but StartMove still deducts mana.
        /// </summary>
        void HandleCharge()
        {
            if (Input.GetButtonUp(charge.Input))
            {
                if (charge.elapsedTime > charge.duration)
                {
                    StartMove(GetMoveIndex(charge.ForwardToMove));
                    charge.elapsedTime = 0;
                    SetEnergyParticlesIntensity(0);
                }
            }
            else if (Input.GetButton(charge.Input))
            {
                charge.elapsedTime += Time.deltaTime;
                SetEnergyParticlesIntensity( Mathf.Clamp(charge.elapsedTime/charge.duration,0,1));
            }
            else
            {
                SetEnergyParticlesIntensity(0);
                charge.elapsedTime = 0;
            }
        }

        void SetEnergyParticlesIntensity(float intensity)
        {
            // Unity's emission module is a handle to the particle system, so setting rateOverTime
            // on this local copy changes the live system.
            var emission = charge.energyParticles.emission;
                emission.rateOverTime = charge.ParticlesEmission * intensity;
        }


        /// <summary>
        /// Same first-match search as SearchMove, used by the charge to look up its move by name.
        /// </summary>
        int GetMoveIndex(string name)
        {
            for (int i = 0; i < moves.Length; i++)
            {
                if (moves[i].name == name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Runs only on the ground and when not stunned. It probes the front area for a box and,
        /// when one is found, sets the horizontal velocity from the drag-box speeds. HandleWalk
        /// then stands aside for that step.
        /// </summary>
        protected void HandleDragBox()
        {
            if (stunned || !grounded)
            {
                return;
            }
            ScreenLog.Log(string.Empty, 0.0016f);
            Collider2D PossibleDraggableBox;
            //Is Front with Draggable box
             PossibleDraggableBox = Physics2D.OverlapArea(transform.position + (facingRight ? WallDetectorArea.min : new Vector3(-WallDetectorArea.min.x, WallDetectorArea.min.y)), transform.position + (facingRight ? WallDetectorArea.max : new Vector3(-WallDetectorArea.max.x, WallDetectorArea.max.y)), dragBox.DraggableBoxLayer);
            facingDraggableBox = PossibleDraggableBox != null ? true : false;
            

            
            if (facingDraggableBox)
            {
                ScreenLog.Log("facingDraggableBox=true", 0.0016f);
                // Example: Hor 1 with Speed 5 gives a target of 5, or 3.5 under slowness with
                // factor 0.7.
                float TargetSpeed = Hor * (slowness ? specialDamageState.SpeedFactorInSlowness * dragBox.Speed : dragBox.Speed);
                AccumulatedSpeed = hardApproximation(AccumulatedSpeed, TargetSpeed, (Hor != 0 ? dragBox.Aceleration : dragBox.Deceleration) * Time.fixedDeltaTime);
                velocity = new Vector2(AccumulatedSpeed, velocity.y);
                
            }
            else
            {
                ScreenLog.Log("facingDraggableBox=false", 0.0016f);
            }
        }
        /// <summary>
        /// Sets grounded, FacingWall and backToWall from three overlap tests on each fixed step.
        /// </summary>
        protected override void HandleGroundAndWallDetection()
        {
            bool wasGrounded = grounded;
            // Boxes count as ground too, so the player can stand on a draggable box.
            Collider2D target = Physics2D.OverlapCircle((Vector2)GroundDetectionPoint + rb.position, GroundDetectorRadius, walk.GroundLayer | dragBox.DraggableBoxLayer);
            // During a jump, ground contact counts only when the vertical velocity is exactly 0,
            // so touching ground while rising does not end the jump.
            if (target && (!Jumping || rb.velocity.y == 0))
            {
                grounded = true;
            }
            else
            {
                grounded = false;
            }
            // The land sound plays only on the step where grounded changes from false to true, and
            // not during a jump.
            if (grounded&&!wasGrounded)
            {
                if(walk.LandSfx!=null && !Jumping)
                AudioSingleton.instance.PlaySFX(walk.LandSfx,transform.position,walk.LandSfxVolume);
            }
            

            // On the ground only walls block the front, leaving boxes to HandleDragBox. In the air
            // boxes also count as walls, which stops air steering into them.
            Collider2D frontTarget = Physics2D.OverlapArea(transform.position + (facingRight ? WallDetectorArea.min : new Vector3(-WallDetectorArea.min.x, WallDetectorArea.min.y)), transform.position + (facingRight ? WallDetectorArea.max : new Vector3(-WallDetectorArea.max.x, WallDetectorArea.max.y)), grounded ? (int)walk.WallLayer : walk.WallLayer | dragBox.DraggableBoxLayer);
            
            if (frontTarget != null)
            {
                FacingWall = true;
            }
            else
            {
                FacingWall = false;
            }

            // The mirror of the front probe, using the area behind the body and walls only.
            Collider2D BackTarget = Physics2D.OverlapArea(transform.position + (!facingRight ? WallDetectorArea.min : new Vector3(-WallDetectorArea.min.x, WallDetectorArea.min.y)), transform.position + (!facingRight ? WallDetectorArea.max : new Vector3(-WallDetectorArea.max.x, WallDetectorArea.max.y)), walk.WallLayer);
            if (BackTarget != null)
            {
                backToWall = true;
            }
            else
            {
                backToWall = false;
            }
            ScreenLog.Log("grounded = " + grounded + " FacingWall = " + FacingWall+ "backToWall = " + backToWall, 0.0016f);
        }
        private void ClampGravity()
        {
            // Only the lower bound matters in practice: the fall speed stops at GravitySpeedLimit.
            rb.velocity = new Vector2(rb.velocity.x, Mathf.Clamp(rb.velocity.y, fall.GravitySpeedLimit, 999999f));
        }
        /// <summary>
        /// Hor is already -1, 0 or 1 here, so the test means no input. A burning player with no
        /// input runs in the facing direction, and input that is given is kept.
        /// </summary>
        private void HandleBurning()
        {
            if (burning)
            {
                if (Mathf.Abs(Hor) < .5f)
                {
                    if (facingRight)
                    {
                        Hor = 1;
                    }
                    else
                    {
                        Hor = -1;
                    }
                }
                ScreenLog.Log("burning", 0.0016f);
            }
        }
        /// <summary>
        /// Runs after HandleBurning, so a burning and dizzy player with no input runs away from the
        /// facing direction.
        /// </summary>
        private void HandleDizziness()
        {
            if (Dizziness)
            {
                Hor *= -1;
            }
        }
        /// <summary>
        /// Updates onBreakDown, stunned and OnMove from their expiry times. After its time has
        /// passed, stunned is cleared only on a grounded step, so a stun lasts through airtime. The
        /// OnMove branch calls StopMove exactly once per finished move, on the first step after
        /// expiry.
        /// </summary>
        protected override void HandleTimeCounters()
        {
            if (Time.time < burningExpiretime)
                onBreakDown = true;
            else
                onBreakDown = false;
            if (Time.time < StunExpirationTime)
            {
                stunned = true;
            }
            else if (grounded)
            {
                stunned = false;
            }
            if (Time.time < moveExpirationTime)
            {
                OnMove = true;
            }
            else if (OnMove)
            {
                OnMove = false;
                StopMove();
            }
        }
        /// <summary>
        /// Ground movement. It returns when stunned, burning or pushing a box, and does nothing in
        /// the air. Glue freezes the body. A wall ahead zeroes the carried speed. Otherwise the
        /// speed moves toward the target and the walk, walk-back or idle clip is chosen.
        /// </summary>
        protected override void HandleWalk()
        {
            if (stunned || onBreakDown||facingDraggableBox)
            {
                return;
            }

            ScreenLog.Log(string.Empty, 0.0016f);
            if (grounded)
            {
                if (glued)
                {
                    velocity = Vector2.zero;
                    if (!OnMove)
                    {
                        CrossFade(fall.FallAnimation, 0f);
                    }
                    return;
                }
                if (FacingWall)
                {
                    AccumulatedSpeed = 0;
                    if (!OnMove)
                    {
                        CrossFade(idle.IdleAnimation, 0f);
                    }
                }
                else
                {
                    // Slowness wins over burning. Example: with WalkSpeed 5, slowness at 0.7 gives
                    // 3.5, burning gives 7.5 and normal gives 5, each times Hor and WalkIntensity.
                    float TargetSpeed = Hor * (slowness ? specialDamageState.SpeedFactorInSlowness * walk.WalkSpeed : (burning ? walk.WalkSpeed*1.5f : walk.WalkSpeed)) * WalkIntensity;
                    AccumulatedSpeed = hardApproximation(AccumulatedSpeed, TargetSpeed, (Hor != 0 ? walk.WalkAceleration : walk.WalkDeceleration) * Time.fixedDeltaTime);
                    if (MovingPlatform != null)
                    {
                        // On a moving platform the platform velocity, including its vertical part,
                        // is added, so the player rides along.
                        velocity = MovingPlatform.rb.velocity + new Vector2(AccumulatedSpeed, 0);
                    }
                    else
                    {
                        velocity = new Vector2(AccumulatedSpeed, velocity.y);
                    }

                    if (Hor != 0 && !FacingWall)
                    {
                        if (!OnMove)
                        {
                            // Walk clips change only when the vertical speed relative to any
                            // platform is near zero, which keeps jump and fall clips during small
                            // airborne moments.
                            if (Mathf.Abs(MovingPlatform == null ? rb.velocity.y : rb.velocity.y - MovingPlatform.rb.velocity.y) < .1f)
                            {
                                if (Hor > 0 && facingRight || Hor < 0 && !facingRight)
                                {
                                    CrossFade(walk.WalkAnimation, 0f);
                                }
                                else
                                {
                                    CrossFade(walkBack.animation, 0f);
                                }
                                // The clip speed follows the carried speed. At 2.5 of a 5 walk
                                // speed it plays at half rate, and while burning it can exceed 1.
                                an.speed = Mathf.Abs(AccumulatedSpeed / walk.WalkSpeed);
                            }
                        }
                    }
                    else if (!OnMove && !Jumping)
                    {
                        // The idle clip plays only with no input and a near-zero vertical speed,
                        // measured relative to the platform when there is one.
                        if (
                        ((MovingPlatform == null && rb.velocity.y < .01f && rb.velocity.y > -.01f)) ||
                        (MovingPlatform != null && (rb.velocity.y - MovingPlatform.rb.velocity.y) < .01f && (rb.velocity.y - MovingPlatform.rb.velocity.y) > -.1f))
                        {
                            an.speed = 1;
                            CrossFade(idle.IdleAnimation, 0f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The Update-side jump check. Holding down (axis -0.75 or lower) blocks it, leaving that
        /// combination to the one-way drop.
        /// </summary>
        private void CheckToStartJumpOnUpdate()
        {
            if (JumpCount < jump.NumberOfJumps)
            {
                if (Input.GetButtonDown(input.JumpButton) && Time.time > JumpTime + 0.2f && Input.GetAxisRaw(input.VerticalAxis) > -0.75f)
                {
                    StartJump();
                }
            }
        }
        /// <summary>
        /// The fixed-step jump logic. It starts jumps, handles landing and the jump counter, shapes
        /// the rising arc by whether the button is held, and picks the jump or fall clip in the
        /// air.
        /// </summary>
        private void HandleFallAndJump()
        {
            if (onBreakDown || stunned||glued)
            {
                return;
            }
            ScreenLog.Log(string.Empty, 0.0016f);
            if (JumpCount < jump.NumberOfJumps)
            {
                if (Input.GetButtonDown(input.JumpButton) && Time.time > JumpTime + 0.2f)
                {
                    // Unlike the Update check, this one also allows a jump with down held when
                    // airborne or while bypassingGround is set.
                    if (Input.GetAxisRaw(input.VerticalAxis) > -0.75f || !grounded || bypassingGround)
                    {
                        StartJump();
                    }
                }
            }


            if (grounded && Time.time > JumpTime + 0.2f && !bypassingGround)
            {
                if (jump._JumpingLog && jump.logJumpTime)
                {
                    // This local shadows the JumpTime field and holds the total airtime. Example:
                    // 1.0 s in total with 0.4 s to the peak prints 40% and 60%.
                    var JumpTime = Time.time - jump.JumpStartTime;
                    var FallTime = JumpTime - jump.StartToPeakTime;
                    print("Jump ends in " + (JumpTime) + " seconds (Start to peak: " + jump.StartToPeakTime + " (" + (jump.StartToPeakTime / JumpTime) * 100 + "%), Peak to ground: " + (FallTime) + "(" + (FallTime / JumpTime) * 100 + " %)");
                    jump._JumpingLog = false;
                }
                if (Jumping)
                {
                    CrossFade(fall.FallAnimation, 0f);
                }
                Jumping = false;
                HoldingJump = false;
                // JumpCount only resets when vertical velocity, relative to a moving platform under
                // the player, is exactly zero.
                if ((MovingPlatform == null ? velocity.y : velocity.y - MovingPlatform.rb.velocity.y) == 0)
                {
                    JumpCount = 0;
                }
            }
            else if (Jumping)
            {
                // The upward speed lost since the last jump step. While the button is held,
                // Retention gives part of it back. After release, Desaceleration removes an extra
                // part. Example: a loss of 0.5 with Retention 0.5 restores 0.25, and the same loss
                // with Desaceleration 0.2 removes 0.1 more. Negative values are set to 0, so a
                // speed gain is never scaled.
                var desaceleration = lastFrameSpeed.y- velocity.y;
                if (HoldingJump)
                {
                    if (!OnMove)
                    {
                        if (UseSecondJumpingAnimation)
                        {
                            CrossFade(jump.SecondAnimation, 0f);
                        }
                        else
                        {
                            CrossFade(jump.Animation, 0f);
                        }
                    }
                    if (Input.GetButton(input.JumpButton))
                    {
                        if (desaceleration < 0)
                        {
                            desaceleration = 0;
                        }
                        // Once the upward speed reaches 0 the rise is over, and the body falls
                        // without jump shaping.
                        if (velocity.y > 0)
                        {
                            velocity = new Vector2(velocity.x, (velocity.y + desaceleration*(JumpCount == 1 ? jump.Retention : jump.SecondRetention)));
                            
                        }
                        else
                        {
                            if (jump.logJumpTime)
                            {
                                print("Jump reach the peak in " + (Time.time - jump.JumpStartTime) + " seconds with a height of " + (transform.position.y - jump.JumpYStartPosition));
                                jump.StartToPeakTime = Time.time - jump.JumpStartTime;
                            }
                            Jumping = false;
                            HoldingJump = false;
                        }
                        lastFrameSpeed = velocity;

                    }
                    else
                    {
                        HoldingJump = false;
                    }
                }
                else
                {
                    if (desaceleration < 0)
                    {
                        desaceleration = 0;
                    }
                    if (velocity.y > 0)
                    {
                        velocity = new Vector2(velocity.x, (velocity.y - desaceleration*(JumpCount == 1?jump.Desaceleration:jump.SecondDesaceleration)));
                    }
                    else
                    {
                        Jumping = false;
                        HoldingJump = false;
                        if (jump.logJumpTime)
                        {
                            print("Jump reach the peak in " + (Time.time - jump.JumpStartTime) + " seconds with a height of " + (transform.position.y - jump.JumpYStartPosition));
                            jump.StartToPeakTime = Time.time - jump.JumpStartTime;
                        }
                    }
                    lastFrameSpeed = velocity;
                }
            }
            else if (!OnMove)
            {
                if (rb.velocity.y < .1f)
                {
                    CrossFade(fall.FallAnimation, 0f);
                }
                else
                {
                    CrossFade(jump.Animation, 0f);
                }
            }
        }
        /// <summary>
        /// Starts a jump by setting the vertical velocity directly. grounded is cleared at once, so
        /// the later steps of the same FixedUpdate treat the body as airborne. The moving platform
        /// is dropped so its velocity is no longer added. The animation speed is reset because
        /// walking may have scaled it.
        /// </summary>
        private void StartJump()
        {
            ScreenLog.Log("true", 0.0016f);
            Jumping = true;
            JumpCount++;
            // The first jump uses Force. Every later jump, including one after a one-way drop,
            // uses SecondForce.
            velocity = new Vector2(velocity.x, (JumpCount==1?jump.Force:jump.SecondForce));
            if (!OnMove)
            {
                if (grounded)
                {
                    UseSecondJumpingAnimation = false;
                    CrossFade(jump.Animation, 0f);
                }
                else
                {
                    UseSecondJumpingAnimation = true;
                    CrossFade(jump.SecondAnimation, 0f);
                }
            }
            grounded = false;
            groundJumpBypass = Time.time + 0.2f;
            HoldingJump = true;
            lastFrameSpeed = velocity;
            an.speed = 1;
            MovingPlatform = null;
            JumpTime = Time.time;
            if (jump.logJumpTime)
            {
                jump.JumpStartTime = Time.time;
                jump.JumpYStartPosition = transform.position.y;
                jump._JumpingLog = true;
            }
            if (jump.JumpSfx != null)
                AudioSingleton.instance.PlaySFX(jump.JumpSfx, transform.position, jump.JumpSfxVolume);

        }

        /// <summary>
        /// Status text with grounded, Jumping and velocity on separate lines.
        /// </summary>
        public override string GetStatusVariables()
        {
            return "\nGrounded=" + grounded + "\nJumping=" + Jumping + "\nVelocity=" + velocity;
        }

        /// <summary>
        /// Turns the body toward the input direction. It is blocked during stun, moves, burning,
        /// while attack is held, and for two frame lengths after AttackExplireTime.
        /// </summary>
        private void HandleFlip()
        {
            if (stunned || OnMove || onBreakDown||Input.GetButton(input.AttackButton) || Time.time< AttackExplireTime + Time.deltaTime*2)
            {
                return;
            }
            if (Hor > 0 && !facingRight)
            {
                Flip(true);
            }
            else if (Hor < 0 && facingRight)
            {
                Flip(false);
            }
        }
        /// <summary>
        /// Air steering. It is skipped against a wall ahead. When a wall is behind and the input
        /// points into it, the previous horizontal velocity is kept.
        /// </summary>
        private void HandleMotionOnAir()
        {
            if (grounded || onBreakDown || stunned||glued)
            {
                return;
            }
            if (!FacingWall)
            {
                if (!(backToWall && ((facingRight && Hor < 0) || (!facingRight && Hor > 0))))
                {
                    float TargetSpeed = Hor * (slowness ? specialDamageState.SpeedFactorInSlowness * airMove.MotionSpeedOnAir : airMove.MotionSpeedOnAir);
                    AccumulatedSpeed = hardApproximation(AccumulatedSpeed, TargetSpeed, (Hor != 0 ? airMove.MotionAccelerationOnAir : airMove.MotionDecelerationOnAir) * Time.fixedDeltaTime);
                    velocity = new Vector2(AccumulatedSpeed, velocity.y);
                }
            }
        }
        /// <summary>
        /// Drops through a one-way platform when down (axis below -0.8) comes with a jump press, or
        /// when OneWayDownButton is held with its axis below -0.6. It is called from both
        /// FixedUpdate and Update.
        /// </summary>
        private void HandleOneWayGroundByPass()
        {

            if ((Input.GetAxisRaw(input.VerticalAxis) < -.8f && Input.GetButtonDown(input.JumpButton)) || (Input.GetButton(input.OneWayDownButton) && Input.GetAxis(input.OneWayDownButton) < -.6f))
            {
                // The same point and radius as the ground probe, but tested only against the
                // one-way layer.
                Collider2D Floor = Physics2D.OverlapCircle(transform.position + GroundDetectionPoint, GroundDetectorRadius, jump.OnewayPlatformLayer);

                if (Floor != null)
                {
                    print("Oneway byass");
                    StartCoroutine(IgnoreCollision(bodyCollider, Floor, jump.OneWayBypassTime));
                    CrossFade(fall.FallAnimation, 0);
                    // Jump state without upward speed. The fall is treated as a first jump, so one
                    // more jump is possible when NumberOfJumps is 2 or more. Setting JumpTime
                    // holds off landing detection for 0.2 s while the collider passes through.
                    Jumping = true;
                    JumpCount = 1;
                    groundJumpBypass = Time.time + 0.2f;
                    HoldingJump = true;
                    lastFrameSpeed = velocity;
                    an.speed = 1;
                    MovingPlatform = null;
                    JumpTime = Time.time;
                }
            }
        }
        /// <summary>
        /// Reads both axes and turns Hor into a digital value with a 0.3 dead zone. Example: 0.25
        /// gives 0, 0.6 gives 1 and -0.4 gives -1.
        /// </summary>
        private void ReadInputAxis()
        {
            Hor = Input.GetAxisRaw(input.HorizontalAxis);
            Ver = Input.GetAxisRaw(input.VerticalAxis);
            if (Mathf.Abs(Hor) < 0.3f)
            {
                Hor = 0;
            }
            else
            {
                Hor = 1 * Mathf.Sign(Hor);
            }

        }
        /// <summary>
        /// Chooses which move to start. With no move running, queued forwards get the first chance,
        /// and queuedForward lets non-starter moves start that way. Then the first qualifying move
        /// in array order starts. During a move, its forwards are checked against their time
        /// windows, and a start that comes too early is delayed.
        /// </summary>
        private void HandleMoves() //Region: Combo
        {
            if(Activator!=null)
            {
                return;
            }
            if (!OnMove)
            {
                if(remaingForwardsToCheck.Count!=0)
                {
                    // The loop runs over a copy because entries are removed from the queue inside
                    // it.
                    foreach (var move in new List<Move.forward>(remaingForwardsToCheck))
                    {
                        // The window counts from the start of the move that ended. A forward whose
                        // ForwardTo names no move (forwardToID -1) is dropped.
                        if (Time.time < CurrentMoveStartTime + move.MaxTimeToInput && move.forwardToID != -1)
                        {
                            if (CheckMoveToStart(moves[move.forwardToID], true))
                            {
                                StartMove(move.forwardToID);
                                return;
                            }
                        }
                        else
                        {
                            remaingForwardsToCheck.Remove(move);
                        }
                    }
                }

                for (int i = 0; i < moves.Length; i++)
                {
                   if (CheckMoveToStart(moves[i]))
                    {
                        StartMove(i);
                        break;
                    }
                   
                }
            }
            else
            {
               
                Move currMove = moves[currentMove];
                foreach (Move.forward forward in currMove.Forwards)
                {
                    // waitingToDelayedForward allows only one delayed start at a time.
                    if (forward.ForwardTo != string.Empty && forward.forwardToID != -1 && !waitingToDelayedForward)
                    {
                        if (Time.time > CurrentMoveStartTime + forward.MinTimeToInput)//checks if the hits the time to the player press attack button
                        {
                            if (Time.time < CurrentMoveStartTime + forward.MaxTimeToInput)//checks if exceded time to the player press attack button
                            {
                                if (CheckMoveToStart(moves[forward.forwardToID]))//if the next hit can start
                                {
                                    if (Time.time > CurrentMoveStartTime + forward.MinTimeToForward)//checks if the time to forward has been reached
                                    {
                                        StartMove(forward.forwardToID);
                                    }
                                    else
                                    {
                                        waitingToDelayedForward = true;

                                        // The delay is the time left until the forward is allowed.
                                        // If another StartMove runs before then, it clears the
                                        // flag and this call starts nothing.
                                        MonobehaviourMethods.DelayedCall(this, () => {
                                            if (waitingToDelayedForward)
                                                StartMove(forward.forwardToID);
                                            waitingToDelayedForward = false;
                                        }, CurrentMoveStartTime + forward.MinTimeToForward - Time.time);
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// True while a delayed forward start is pending. StartMove and the delayed call itself
        /// clear it.
        /// </summary>
        bool waitingToDelayedForward;

        /// <summary>
        /// Called to revive the player or restart the level. With no checkpoint the base Restart
        /// runs. Otherwise life and mana are refilled, colliders are turned back on, velocity is
        /// zeroed and Start reruns, which registers the player again and rebuilds the move state.
        /// CutsceneMode is set before the checkpoint restart, so both update loops stay idle until
        /// it is cleared.
        /// </summary>
        public void CheckToCheckPointAndUseOrRestartLevel()
        {
            ressurrection.ressurectionTimesInThisLevel++;
            if (CheckPoint.LastCheckpoint == null)
            {
                Restart();
            }
            else
            {
                DisableRootMotion();

                dead = false;
                damage.life = damage.MaxLife;
                mana._Mana = mana.maxMana;
                rootMotion.CutsceneMode = true;
                // A flick-and-fall death turned the colliders off and launched the body.
                foreach (Collider2D collider in GetComponents<Collider2D>())
                {
                    collider.enabled = true;
                }
                velocity = Vector2.zero;
                Start();
                CheckPoint.LastCheckpoint.RestartFromCheckpoint();
                GameManager.instance.Camera.enabled = true;
            }
        }

        #region Die override region
        /// <summary>
        /// Plays the death clip, disables the camera and stops the music. Setting dead makes both
        /// update loops return. The Revive panel is shown later, after 80% of DeathDuration for
        /// animator deaths or after 2 for the other kind.
        /// </summary>
        public override void Die(bool agressorOnRight)
        {
            an.speed = 1;
            CrossFade(damage.DeathAnimation, 0.0f);
            
            GameManager.instance.Camera.enabled = false;
            dead = true;
            AudioSingleton.instance.musicChannel.Stop();
            if (damage.DeathSfx != null)
            {
                AudioSingleton.instance.PlaySFX(damage.DeathSfx, GameManager.instance.Camera.transform.position, damage.DeathSfxVolume);
            }
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
               
                print("ShowIntersticial");
            }
            if (damage._DeathAnimationType == Damage.DeathAnimationType.Animator)
            {
                MonobehaviourMethods.DelayedCallRealTime(this,()=> {
                    CallablePanel.CallPanel("Revive");
                }, damage.DeathDuration * 0.8f);
            }
            else
            {
                // In the other death style the colliders are turned off and the body is launched.
                // Example: SpeedWhenDying (3,5) gives (3,5) with the aggressor on the right and
                // (-3,5) with it on the left.
                Collider2D[] cols = GetComponents<Collider2D>();
                foreach (Collider2D collider in cols)
                {
                    collider.enabled = false;
                }
                if (damage.SpeedWhenDying != Vector2.zero)
                {
                    velocity = new Vector2(agressorOnRight ? damage.SpeedWhenDying.x : -damage.SpeedWhenDying.x, damage.SpeedWhenDying.y);
                }
                MonobehaviourMethods.DelayedCallRealTime(this,() =>
                {
                    CallablePanel.CallPanel("Revive");
                },2);
            }
        }
        #endregion 
        /// <summary>
        /// Disables only the first move with this name. CheckMoveToStart then refuses it, but a
        /// charge still starts it through StartMove.
        /// </summary>
        public void DisableMove(string Name)
        {
            for (int i = 0; i < moves.Length; i++)
            {
                if (moves[i].name == Name)
                {
                    moves[i].Disable = true;
                    break;
                }

            }
        }
        /// <summary>
        /// Re-enables the first move with this name.
        /// </summary>
        public void EnableMove(string Name)
        {
            for (int i = 0; i < moves.Length; i++)
            {
                if (moves[i].name == Name)
                {
                    moves[i].Disable = false;
                    break;
                }
            }
        }
        #region TakeDamage override region
        /// <summary>
        /// Applies a hit. It is ignored while dead, in a cutscene, flicking, or immune, unless the
        /// hit has force. A surviving hit may start a special effect and then applies life loss,
        /// popup, clip, flicker, knockback, stun and sound. Example: life 10 and damage 10 fails
        /// the strict check, so the hit kills.
        /// </summary>
        public override void TakeDamage(EnemyAIAttackCollider Agressor, bool agressorOnRight)
        {
            float MultipliedDamage = 0;
            if (dead || rootMotion.CutsceneMode || flicking || (Time.time < ImunityExpireTime && !Agressor.force))
            {
                return;
            }
            else
            {

                MultipliedDamage = Agressor.DamageValue * Agressor.DamageMultiplier;
                if (damage.life - MultipliedDamage > 0)
                {
                    // The first matching tag wins, in the order glue, burning, dizziness,
                    // paralysis. Flags with no known tag count as a normal hit.
                    damageType CurrentDamageType = Agressor.flags.Count == 0 ? damageType.normal :
                    Agressor.flags.Contains(specialDamageState.GluedDamageTag) ? damageType.Glued :
                    Agressor.flags.Contains(specialDamageState.BurningDamageTag) ? damageType.Burning :
                    Agressor.flags.Contains(specialDamageState.DizzinessDamageTag) ? damageType.Dizzness :
                    Agressor.flags.Contains(specialDamageState.ParalysisDamageTag) ? damageType.Paralysis :
                    damageType.normal;

                    an.speed = 1;
                    switch (CurrentDamageType)
                    {
                        case damageType.normal:
                            break;
                        case damageType.Glued:
                            if (!glued)
                            {
                                Flip(!agressorOnRight);
                                // StopCoroutine is given a new iterator here, not the one that is
                                // running, so it stops nothing; the !glued check keeps a second
                                // glue from running alongside the first.
                                StopCoroutine(StartGlued(Agressor));
                                StartCoroutine(StartGlued(Agressor));
                            }
                            break;
                        case damageType.Burning:
                            Flip(!agressorOnRight);
                            // A new hit restarts the running effect of the same kind.
                            if (burningCoroutine != null)
                                StopCoroutine(burningCoroutine);
                            burningCoroutine = StartCoroutine(StartBurning());
                            break;
                        case damageType.Dizzness:
                            if (dizzinessCoroutine != null)
                                StopCoroutine(dizzinessCoroutine);
                            dizzinessCoroutine = StartCoroutine(StartDizziness());
                            break;
                        case damageType.Paralysis:
                            if (paralysisCoroutine != null)
                                StopCoroutine(paralysisCoroutine);
                            paralysisCoroutine = StartCoroutine(StartParalyzis());
                            break;
                        default:
                            break;
                    }

                    // The effect above applies even to a zero-damage hit. Life loss and hit
                    // feedback need a positive amount.
                    if (MultipliedDamage > 0)
                    {
                        damage.life -= MultipliedDamage;
                        EvaporateTextPopup.Create("PlayerDamageCounterPopUp", transform.position, "-" + MultipliedDamage);
                        if (damage._DamageAnimationType == Damage.DamageAnimationType.Animator)
                        {
                            CrossFade(damage.DamageAnimation, 0f);
                        }
                        if (damage.FlickBySeconds != 0)
                        {
                            StartCoroutine(ColorFlickCo());
                        }
                        if (damage.FlipWhenTakingDamage > 0)
                        {
                            Flip(agressorOnRight);
                        }
                        if (Agressor.DragForce != Vector2.zero)
                        {
                            grounded = false;
                            groundJumpBypass = Time.time * 0.2f;
                            // The knockback x sign follows the facing direction after the optional
                            // flip above.
                            velocity = new Vector2(facingRight ? Agressor.DragForce.x : -Agressor.DragForce.x, Agressor.DragForce.y);
                        }
                        if (damage.StunnedDuration != 0 || Agressor.additionalStun > 0)
                        {
                            // Example: 0.5 s of base stun plus 0.3 extra from the attacker gives a
                            // stun of 0.8 s.
                            StunExpirationTime = Time.time + damage.StunnedDuration + Agressor.additionalStun;
                            stunned = true;
                        }
                        if (damage.HurtSfx != null)
                        {
                            AudioSingleton.instance.PlaySFX(damage.HurtSfx, transform.position, 1);
                        }
                    }
                }
                else
                {
                    if (MultipliedDamage!=Mathf.Infinity)
                    {
                        EvaporateTextPopup.Create("DamageCounterPopUp",transform.position, "-" + MultipliedDamage);
                    }
                    damage.life = 0;
                    Die(agressorOnRight);
                }
            }
        }
        #endregion

        #region Type of Player damage Regions
        /// <summary>
        /// Handles of the running timed effects, kept so a new hit can stop the old coroutine
        /// before starting another. Glue is not tracked here.
        /// </summary>
        Coroutine burningCoroutine, dizzinessCoroutine, paralysisCoroutine;
        /// <summary>
        /// Burns for BurningDuration seconds of game time with particles on. It drains life once
        /// per frame and ends early once the player is dead.
        /// </summary>
        private IEnumerator StartBurning()
        {
            burning = true;
            var emit = specialDamageState.BurningParticles.emission;
            emit.enabled = true;
            float expireTime = Time.time + specialDamageState.BurningDuration;
            while (Time.time < expireTime && !dead)
            {
                // Burning drains life every frame without going through TakeDamage, so it calls
                // Die itself when life runs out, and a death ends the burn.
                // Example: with 1 damage per second for 3 s, the burn drains about 3 life.
                damage.life -= Time.deltaTime * specialDamageState.BurningDamagePerSecond;
                if (damage.life <= 0)
                {
                    damage.life = 0;
                    Die(!facingRight);
                }
                yield return new WaitForEndOfFrame();
            }
            emit.enabled = false;
            burning = false;
        }
        /// <summary>
        /// Shows the dizziness object for the duration. A stopped run leaves the flag and object
        /// on, and the replacement run sets them again and clears both when it finishes.
        /// </summary>
        private IEnumerator StartDizziness()
        {
            Dizziness = true;
            specialDamageState.DizzinessAnimationObject.SetActive(true);
            yield return new WaitForSeconds(specialDamageState.DizzinessDuration);
            specialDamageState.DizzinessAnimationObject.SetActive(false);
            Dizziness = false;
        }
        /// <summary>
        /// Holds glued until the time runs out or the attacker is gone, disabled or moved from
        /// where it was when the hit landed. A key press counts once per fixed step.
        /// </summary>
        private IEnumerator StartGlued(EnemyAIAttackCollider Agressor)
        {
            glued = true;
            float expireTime = Time.time + specialDamageState.GluedDuration;
            var agressorPosition = Agressor.transform.position;
            while (Time.time < expireTime && Agressor != null && agressorPosition == Agressor.transform.position && Agressor.gameObject.activeInHierarchy)
            {
                yield return new WaitForFixedUpdate();
                if (Input.anyKeyDown)
                {
                    expireTime -= specialDamageState.GluedTimeReductionOnPressAnyKey;
                }
            }
            glued = false;
        }
        /// <summary>
        /// Paralysis raises slowness at once and then hands over to StartSlowness. Example: 10 s of
        /// paralysis and 2 s of slowness give 10 s frozen followed by 2 s slow. A stopped run never
        /// starts the slowness phase.
        /// </summary>
        private IEnumerator StartParalyzis()
        {
            Paralysis = true;
            slowness = true;
            yield return new WaitForSeconds(specialDamageState.ParalysisDuration);
            Paralysis = false;
            StartCoroutine(StartSlowness());
        }
        /// <summary>
        /// Clears slowness after SlownessDuration. An earlier run still pending can clear it
        /// sooner.
        /// </summary>
        private IEnumerator StartSlowness()
        {
            slowness = true;
            yield return new WaitForSeconds(specialDamageState.SlownessDuration);
            slowness = false;
        }
        #endregion

        /// <summary>
        /// Runs the cheap state checks first: grounded, mana, fatigue, disabled. Then it rolls the
        /// probability, tests every area trigger, and finally checks the button event. Any failure
        /// returns false.
        /// </summary>
        private bool CheckMoveToStart(Move move, bool queuedForward = false)
        {
            // A non-starter move can only begin as a forward from a move already running, or
            // through remaingForwardsToCheck (queuedForward).
            if (!move.starter && !OnMove && !queuedForward)
            {
                return false;
            }
            if (grounded)
            {
                if (!move.grounded)
                {
                    return false ;
                }
            }
            else
            {
                if (!move.notGrounded)
                {
                    return false ;
                }
            }
            if (move.ManaCost > 0)
            {
                if (mana._Mana < move.ManaCost)
                {
                    return false;
                }
            }
           

            // A move cannot start during its own fatigue. Moves with the misc flag also wait out
            // the fatigue of the last started move.
            if (Time.time < move.MoveFatigueExpirationTime || (move.Misc.doesNotInitializeInTheFatigueOfOtherMovements && Time.time < LastFatigue))
            {
                return false;
            }
            if (move.Disable)
            {
                return false;
            }
            if (UnityEngine.Random.Range(0, 99.999f) > move.Probability)
            {
                return false;
            }
            if (move.AreaTriggers.Length > 0)
            {
                foreach (var trigger in move.AreaTriggers)
                {
                    if (CheckTrigger(trigger.Bounds, trigger.TargetLayer, trigger.TriggerColor) == false)
                    {
                        return false;
                    }
                }
            }
            switch (move._eventType)
            {
                case Move.eventType.ButtonDown:
                    if (Input.GetButtonDown(move.button))
                    {
                        return true;
                    }
                    break;
                case Move.eventType.ButtonHold:
                    if (Input.GetButton(move.button))
                    {
                        return true;
                    }
                    break;
                case Move.eventType.ButtonUp:
                    if (Input.GetButtonUp(move.button))
                    {
                        return true;
                    }
                    break;
                default:
                    break;
            }
            return false;

        }
        /// <summary>
        /// Starts move i without checking conditions again. Mana is deducted, and the move's start,
        /// end and fatigue times are recorded. Example: a 0.5 s move with 1 s fatigue at t=10 ends
        /// at 10.5 and sets both its fatigue end and LastFatigue to 11.5. Any pending delayed
        /// forward and the queued forwards of the previous move are cancelled.
        /// </summary>
        private void StartMove(int i)
        {
            if (logMoves)
            {
                Debug.Log(gameObject.name + ".StartMove(" + moves[i].name + ") Time:" + Time.time);
            }
            ScreenLog.Log(moves[i].name, 2);
            mana._Mana -= moves[i].ManaCost;
            OnMove = true;
            currentMove = i;
            CurrentMoveStartTime = Time.time;
            an.speed = 1;
            CrossFade(moves[i].animation, 0);
            moveExpirationTime = Time.time + moves[i].duration;
            moves[i].MoveFatigueExpirationTime = moveExpirationTime + moves[i].FatigueDuration;
            LastFatigue =moves[i].MoveFatigueExpirationTime;
            if (moves[i].Instantiate.Length != 0)
            {
                // Each DelayedInstantiate entry receives this game object.
                Array.ForEach(moves[i].Instantiate, n => n.Instantiate(gameObject));
            }
            if (moves[i].Misc.forceCritical)
            {
                // The hitbox is still hidden here: the move's clip shows it once it plays.
                GetComponentInChildren<AttackCollider>(true).ForceCritical(moves[i].duration);
            }
            if (moves[i].MoveSfx != null)
            {
                AudioSingleton.instance.PlaySFX(moves[i].MoveSfx, transform.position, moves[i].MoveSfxVolume);
            }
            //Checks to combos

            
            waitingToDelayedForward = false;
            remaingForwardsToCheck.Clear();

        }
        /// <summary>
        /// Called once when a move's time ends. Example: a move started at 10 and ends at 10.5. A
        /// forward with MaxTimeToInput 0.8 stays queued until 10.8, and one with 0.4 is not queued.
        /// </summary>
        private void StopMove()
        {
            // The queue is created here if it is missing, so StopMove works even before
            // InitializeMoves has run.
            if (remaingForwardsToCheck == null)
            {
                remaingForwardsToCheck = new List<Move.forward>();
            }
            // This keeps forwards whose input window, counted from the move start as in
            // HandleMoves, is still open.
            foreach (var forward in moves[currentMove].Forwards)
            {
                if (CurrentMoveStartTime + forward.MaxTimeToInput > Time.time)
                {
                    remaingForwardsToCheck.Add(forward);
                }
            }
        }
        /// <summary>
        /// Only stores the flag in jump.disableJump.
        /// </summary>
        public void DisableJump(bool disable)
        {
            jump.disableJump = disable;
        }

        /// <summary>
        /// Adds the experience. The position is not used.
        /// </summary>
        public override void RewardExperience(float _Xp, Vector3 position)
        {
            Experience += _Xp;
        }

        /// <summary>
        /// The damage kinds TakeDamage chooses from. Each kind comes from the tag chain there, not
        /// from the order of these values.
        /// </summary>
        public enum damageType { normal, Burning, Dizzness, Paralysis, Glued }
    }
}
