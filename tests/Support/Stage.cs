using System;
using DrareTor;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts and ends with an empty world (the engine stand-in's state is static).
    /// </summary>
    public abstract class WorldTest : IDisposable
    {
        protected WorldTest()
        {
            Host.Reset();
            // The game's own statics outlive the world: panel registers, the loaded gold, the shop's refresh
            // event and the elevator ride.
            CallablePanel.ResetRegisters();
            Stage.SetStatic(typeof(CallablePanel), "LastClear", -1f);
            Stage.SetStatic(typeof(TalnoVia.BuyItem), "InitializeAll", null);
            Stage.SetStatic(typeof(Elevator), "carryingPlayer", false);
            GoldCounter.Value = -1;
        }

        public void Dispose()
        {
            Host.Reset();
        }
    }

    /// <summary>
    /// Builds what a scene file would hold: objects with their components and the fields the inspector sets.
    /// </summary>
    public static partial class Stage
    {
        public const int GroundLayer = 8;
        public const int PlayerLayer = 9;
        public const int EnemyLayer = 10;
        public const int OneWayLayer = 19;

        public static void SetStatic(Type type, string field, object value)
        {
            type.GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, value);
        }

        public static GameObject Object(string name, Vector3 position, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent);
            }
            go.transform.position = position;
            return go;
        }

        /// <summary>
        /// A static solid box (ground, wall or platform) centred at position.
        /// </summary>
        public static BoxCollider2D Box(string name, Vector3 position, Vector2 size, int layer = GroundLayer, bool trigger = false)
        {
            var go = Object(name, position);
            go.layer = layer;
            var box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        public static Animator Animator(GameObject go, params string[] states)
        {
            var an = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
            an.AddState("Idle", 1);
            foreach (var s in states)
            {
                an.AddState(s, 0.5f);
            }
            return an;
        }

        public static AudioSingleton Audio()
        {
            var audio = Object("Audio", Vector3.zero).AddComponent<AudioSingleton>();
            audio.musicChannel = audio.gameObject.AddComponent<AudioSource>();
            return audio;
        }

        /// <summary>
        /// A GameManager with a camera rig: the main camera and a virtual camera with its framing transposer.
        /// </summary>
        public static GameManager Manager()
        {
            var cam = Object("Main Camera", new Vector3(0, 0, -10));
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            var vcam = Object("CM vcam", new Vector3(0, 0, -10));
            var virtualCamera = vcam.AddComponent<Cinemachine.CinemachineVirtualCamera>();
            vcam.AddComponent<CinemachineFramingTransposerPlus>();
            var gm = Object("GameManager", Vector3.zero).AddComponent<GameManager>();
            gm.Camera = virtualCamera;
            return gm;
        }

        /// <summary>
        /// The player as its prefab holds it: body, collider, animator states, walk and jump settings, input
        /// names ("Horizontal", "Vertical", "Jump", "Fire1") and an attack hitbox child.
        /// </summary>
        public static CharacterController2D Player(Vector3 position)
        {
            var go = Object("Player", position);
            go.tag = "Player";
            go.layer = PlayerLayer;
            var rb = go.AddComponent<Rigidbody2D>();
            rb.gravityScale = 5;
            go.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
            Animator(go, "Walk", "WalkBack", "Jump", "Jump2", "Fall", "Hurt", "Death", "Attack", "Attack2", "Intro");
            var p = go.AddComponent<CharacterController2D>();
            p.idle.IdleAnimation = "Idle";
            p.walk.WalkAnimation = "Walk";
            p.walkBack.animation = "WalkBack";
            p.walk.WalkSpeed = 6;
            p.walk.WalkAceleration = 60;
            p.walk.WalkDeceleration = 60;
            p.walk.GroundLayer = 1 << GroundLayer;
            p.walk.WallLayer = 1 << GroundLayer;
            p.GroundDetectionPoint = new Vector3(0, -1);
            p.GroundDetectorRadius = 0.1f;
            p.WallDetectorArea = new Bounds(new Vector3(0.6f, 0), new Vector3(0.2f, 1.6f));
            p.jump.Animation = "Jump";
            p.jump.SecondAnimation = "Jump2";
            p.jump.NumberOfJumps = 2;
            p.fall.FallAnimation = "Fall";
            p.damage.DamageAnimation = "Hurt";
            p.damage.DeathAnimation = "Death";
            p.damage.DamageDuration = 0.5f;
            p.input.HorizontalAxis = "Horizontal";
            p.input.VerticalAxis = "Vertical";
            p.input.JumpButton = "Jump";
            p.input.AttackButton = "Fire1";
            p.charge.energyParticles = Object("Energy", position, go.transform).AddComponent<ParticleSystem>();
            var hit = Object("AttackCollider", position + new Vector3(1, 0), go.transform);
            var box = hit.AddComponent<BoxCollider2D>();
            box.size = new Vector2(1, 1.5f);
            box.isTrigger = true;
            hit.AddComponent<AttackCollider>().DamageValue = 10;
            hit.SetActive(false);
            go.GetComponent<Animator>().AddState("Attack", 0.5f, default, hit);
            return p;
        }

        /// <summary>
        /// A move on "Fire1"; its "Attack" animation shows the attack hitbox while it plays.
        /// </summary>
        public static CharacterController2D.Move Attack(string name = "Attack", string button = "Fire1")
        {
            return new CharacterController2D.Move
            {
                name = name, button = button, animation = name, duration = 0.5f, starter = true, grounded = true,
                notGrounded = true, Probability = 100, AreaTriggers = new CharacterController2D.Move.TriggerBox[0],
                Forwards = new CharacterController2D.Move.forward[0],
                Instantiate = new DrareTor.PlatformerProject.InstantiateUtility.DelayedInstantiate[0],
                Misc = new CharacterController2D.Move.misc(),
            };
        }

        public static void Hold(string button, bool held = true)
        {
            Host.SetButton(button, held);
        }

        /// <summary>
        /// Presses and releases a button over two frames.
        /// </summary>
        public static void Tap(string button)
        {
            Host.SetButton(button, true);
            Host.Step();
            Host.SetButton(button, false);
            Host.Step();
        }
    }
}
