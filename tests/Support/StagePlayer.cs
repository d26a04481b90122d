using System;
using DrareTor;
using UnityEngine;

namespace Tests
{
    public static partial class Stage
    {
        /// <summary>
        /// A level scene: audio, manager, hit popups, an 80-unit floor (top at y 0), the player at at, and more.
        /// </summary>
        public static CharacterController2D Scene(Vector3 at = default, Action<CharacterController2D> more = null)
        {
            Audio();
            Manager();
            foreach (var name in new[] { "PlayerDamageCounterPopUp", "DamageCounterPopUp" })
            {
                Host.Prefab(name);
            }
            Box("Floor", new Vector3(0, -0.5f), new Vector2(80, 1));
            var p = Player(at + Vector3.up);
            p.gameObject.AddComponent<SpriteRenderer>();
            var s = p.specialDamageState;
            s.BurningParticles = Object("Flames", at, p.transform).AddComponent<ParticleSystem>();
            s.DizzinessAnimationObject = Object("Stars", at, p.transform);
            s.GluedDuration = s.BurningDuration = s.DizzinessDuration = s.ParalysisDuration = s.SlownessDuration = 1;
            more?.Invoke(p);
            return p;
        }

        /// <summary>
        /// The level built and run until the player has settled.
        /// </summary>
        public static CharacterController2D Level(Vector3 at = default, Action<CharacterController2D> more = null)
        {
            CharacterController2D p = null;
            Host.Build(() => p = Scene(at, more));
            Host.Step(15);
            return p;
        }

        /// <summary>
        /// An enemy's attack hitbox (a still trigger).
        /// </summary>
        public static EnemyAIAttackCollider Hit(Vector3 at, float damage, params string[] flags)
        {
            var hit = Box("EnemyHit", at, Vector2.one, EnemyLayer, true).gameObject.AddComponent<EnemyAIAttackCollider>();
            hit.DamageValue = damage;
            hit.flags.AddRange(flags);
            return hit;
        }

        /// <summary>
        /// A callable panel under a canvas, registered afresh as at a scene start.
        /// </summary>
        public static CallablePanel Panel(string name)
        {
            var canvas = Object("Canvas", Vector3.zero).AddComponent<Canvas>();
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(canvas.transform);
            var panel = go.AddComponent<CallablePanel>();
            panel.UniqueName = name;
            panel.rectTransform = go.GetComponent<RectTransform>();
            return panel;
        }

        public static GameObject Hidden(string name)
        {
            var go = Object(name, Vector3.zero);
            go.SetActive(false);
            return go;
        }
    }
}
