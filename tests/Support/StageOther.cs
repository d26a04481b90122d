/*
 * Builds fixtures for the simple Player, a background enemy and the line-drawing tool, and
 * provides Set, which writes a non-public instance field by reflection. SimplePlayer lays a
 * 40-wide ground box and wires the player's bullet spawner, ground check and attack check to child
 * points at fixed offsets, with the ground and enemy layers passed as masks. LineCreator uses Set
 * because the fields it fills are not public.
 */
using UnityEngine;

namespace Tests
{
    public static partial class Stage
    {
        /// <summary>
        /// The simple Player on ground (top at y 0) with touch buttons, a fireball spawner and a bullet prefab.
        /// </summary>
        public static Player SimplePlayer(Vector3 position, float shotCooldown = 0.05f)
        {
            // The 40x1 ground, centred at y -0.5, has its top at y 0 and spans x -20 to 20.
            Box("Ground", new Vector3(0, -0.5f), new Vector2(40, 1));
            var go = Object("Player", position);
            go.layer = PlayerLayer;
            // A gravity scale of 3 makes the body fall three times as fast as the project's
            // gravity alone.
            go.AddComponent<Rigidbody2D>().gravityScale = 3;
            go.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
            go.AddComponent<SpriteRenderer>();
            Animator(go);
            var spawn = go.AddComponent<SpawnBullet>();
            spawn.bulletObject = Host.Prefab("Fireball");
            // The spawn point and the attack check sit one unit right of position and the ground
            // check one unit below; a player at (0, 1) rests its 2-high box on the ground top and
            // checks the ground at (0, 0).
            spawn.spawnPosition = Object("Spawn", position + new Vector3(1, 0), go.transform).transform;
            spawn.timeNextShot = shotCooldown;
            var p = go.AddComponent<Player>();
            // The touch controller gets its own object, outside the player's hierarchy.
            p.touch = Object("Touch", Vector3.zero).AddComponent<TouchController>();
            p.groundCheck = Object("GroundCheck", position + new Vector3(0, -1), go.transform).transform;
            p.whatIsGround = 1 << GroundLayer;
            p.attackCheck = Object("AttackCheck", position + new Vector3(1, 0), go.transform).transform;
            p.attackRadius = 0.5f;
            p.layerEnemy = 1 << EnemyLayer;
            return p;
        }

        /// <summary>
        /// The enemy sits on a 1x1 box on the enemy layer, the layer that SimplePlayer's layerEnemy
        /// mask selects.
        /// </summary>
        public static EnemyBG EnemyBG(Vector3 position, int health)
        {
            var box = Box("EnemyBG", position, new Vector2(1, 1), EnemyLayer);
            var e = box.gameObject.AddComponent<EnemyBG>();
            e.health = health;
            return e;
        }

        /// <summary>
        /// Sets a private [SerializeField] field as the inspector does.
        /// </summary>
        public static void Set(object target, string field, object value)
        {
            // GetField returns null when the type declares no non-public instance field of that
            // name, so a misspelled name throws a NullReferenceException here; private fields
            // declared only on a base class are not found either.
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// A main camera at the origin and a LineCreator whose "Line" prefab draws and simplifies a line.
        /// </summary>
        public static LineCreator LineCreator()
        {
            // The camera sits at z -10 and is tagged MainCamera so that Camera.main finds it.
            var cam = Object("Main Camera", new Vector3(0, 0, -10));
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            var line = Host.Prefab("Line", go =>
            {
                go.AddComponent<LineRenderer>();
                // simplifyLine is set on the prefab's own LineDrawer, not on a spawned copy.
                Set(go.AddComponent<LineDrawer>(), "simplifyLine", true);
            });
            var creator = Object("LineCreator", Vector3.zero).AddComponent<LineCreator>();
            Set(creator, "line", line);
            return creator;
        }
    }
}
