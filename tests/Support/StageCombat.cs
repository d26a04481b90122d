using DrareTor;
using UnityEngine;

namespace Tests
{
    public static partial class Stage
    {
        /// <summary>
        /// A level: manager, camera, audio, the damage popups, a ground with its top at y -1 and,
        /// unless left out, the player at the origin with its sprite and an attack move.
        /// </summary>
        public static CharacterController2D Arena(bool player = true)
        {
            Manager();
            Audio();
            Host.Prefab("damageCounterTextPopUp");
            Host.Prefab("PlayerDamageCounterPopUp");
            Box("Ground", new Vector3(0, -1.5f), new Vector2(80, 1));
            if (!player)
            {
                return null;
            }
            var p = Player(Vector3.zero);
            p.gameObject.AddComponent<SpriteRenderer>();
            p.moves = new[] { Attack() };
            return p;
        }

        /// <summary>
        /// An enemy as its prefab holds it, by default on the ground: body, a 1x1 collider (a
        /// spider's is round), sprite, animator states, life, and walk settings for walkers.
        /// </summary>
        public static T Enemy<T>(float x, float y = -0.5f, float life = 30) where T : CharacterBase
        {
            var go = Object(typeof(T).Name, new Vector3(x, y));
            go.layer = EnemyLayer;
            if (typeof(T) == typeof(ClimberSpider))
            {
                go.AddComponent<CircleCollider2D>().radius = 0.5f;
            }
            else
            {
                go.AddComponent<BoxCollider2D>();
            }
            go.AddComponent<SpriteRenderer>();
            Animator(go, "Walk", "Attack", "Hurt", "Death", "Climb");
            var e = go.AddComponent<T>();
            go.GetComponent<Rigidbody2D>().gravityScale = 5;
            e.idle.IdleAnimation = "Idle";
            e.damage.life = e.damage.MaxLife = life;
            if (e is WalkerBase w)
            {
                w.walk.WalkAnimation = "Walk";
                w.walk.WalkAceleration = 40;
                w.walk.GroundLayer = w.walk.WallLayer = 1 << GroundLayer;
                w.GroundDetectionPoint = new Vector3(0, -0.5f);
                w.WallDetectorArea = new Bounds(new Vector3(0.6f, 0), new Vector3(0.2f, 0.8f));
            }
            return e;
        }

        /// <summary>
        /// An enemy's attack hitbox child in front of it, shown by its "Attack" state.
        /// </summary>
        public static void Hitbox(CharacterBase owner)
        {
            var go = Object("Hitbox", owner.transform.position + new Vector3(0.8f, 0), owner.transform);
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            go.AddComponent<EnemyAIAttackCollider>().DamageValue = 10;
            go.SetActive(false);
            owner.GetComponent<Animator>().AddState("Attack", 0.5f, default, go);
        }

        /// <summary>
        /// A lone aggressor, such as spikes.
        /// </summary>
        public static T Strike<T>(float x, float damage = 10) where T : EnemyAIAttackCollider
        {
            var hit = Object("Strike", new Vector3(x, -0.5f)).AddComponent<T>();
            hit.DamageValue = damage;
            return hit;
        }

        /// <summary>
        /// An enemy move as the inspector holds it: every condition allowed, its animation on.
        /// </summary>
        public static PursuerAttackerEnemy.Move EnemyMove(string name, bool starter, params TriggerBox[] triggers)
        {
            return new PursuerAttackerEnemy.Move
            {
                name = name, starter = starter, states = new PursuerAttackerEnemy.Move.StateCondition(), AreaTriggers = triggers,
                animation = new MoveAnimation { Name = name, duration = 0.5f }, ForwardList = new PursuerAttackerEnemy.Move.forward[0],
                CallFunctions = new CallFunction[0],
            };
        }

        /// <summary>
        /// A box 2 high, centred x ahead of its character, that looks for the player.
        /// </summary>
        public static TriggerBox Area(float x, float width)
        {
            return new TriggerBox { Bounds = new Bounds(new Vector3(x, 0), new Vector3(width, 2)), TargetLayer = 1 << PlayerLayer };
        }
    }
}
