/*
 * Combat tests for the platformer. Each test builds a scene inside Host.Build, runs frames with
 * Host.Step or game time with Host.StepSeconds, and checks life, state flags, velocities and
 * spawned clones. Together they cover hitboxes, enemy damage reactions, death and loot, three
 * enemy AI kinds, and two thrown weapons. Fields are captured from the build lambda into locals so
 * the assertions can read them afterwards.
 */
using DrareTor;
using DrareTor.PlatformerProject;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CombatTests : WorldTest
    {
        /// <summary>
        /// Replaces the player's first move's spawn list with a single delayed spawn of the prefab
        /// one unit to the right. The tests then tap Fire1 to throw it.
        /// </summary>
        static void Throws(CharacterController2D p, GameObject prefab)
        {
            p.moves[0].Instantiate = new[] { new InstantiateUtility.DelayedInstantiate { Prefab = prefab, Offset = Vector3.right } };
        }

        [Fact]
        public void HitboxHitsOnceWhileInsideUnlessMultiHit()
        {
            CharacterController2D p = null;
            EnemyBase e = null;
            AttackCollider blade = null;
            Host.Build(() =>
            {
                p = Stage.Arena();
                e = Stage.Enemy<EnemyBase>(3, life: 200);
                blade = Stage.Box("Blade", new Vector3(2, -0.5f), new Vector2(3, 1), 0, true).gameObject.AddComponent<AttackCollider>();
                blade.DamageValue = 10;
                blade.AddDamage = 5;
            });
            // One hit of DamageValue 10 plus AddDamage 5 takes 200 to 185, even after ten frames
            // inside the blade, so a plain hitbox lands only once. Player life stays at 100.
            Host.Step(10);
            Assert.Equal(185, e.damage.life);
            Assert.Equal(100, p.damage.life);
            // With MultiHit, a 0.2 s interval and a forced critical, half a second inside the
            // blade costs 90 more life (185 to 95).
            blade.MultiHit = true;
            blade.MultiHitInterval = 0.2f;
            blade.ForceCritical(1);
            Host.StepSeconds(0.5f);
            Assert.Equal(95, e.damage.life);
            Host.StepSeconds(1.5f);
            // The remaining steps must kill the enemy, and the player's experience must equal the
            // enemy's reward.
            Assert.True(e.dead && p.Experience == e.RewardInExperience);
        }

        [Fact]
        public void HurtEnemyIsStunnedPushedThenImmuneAndGuardsItsFront()
        {
            EnemyBase e = null;
            EnemyAIAttackCollider spikes = null;
            Host.Build(() =>
            {
                Stage.Arena(false);
                e = Stage.Enemy<EnemyBase>(0);
                e.damage.StunnedDuration = 0.3f;
                e.damage.ImunityDuration = 0.5f;
                e.damage.FlickBySeconds = 0.2f;
                e.damage.DragMultiplierOnDamage = 2;
                spikes = Stage.Strike<EnemyAIAttackCollider>(0.8f, 4);
                spikes.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
                spikes.DamageMultiplier = 1.5f;
                spikes.DragForce = new Vector2(3, 1);
                spikes.additionalStun = 0.2f;
            });
            Host.Step();
            // The hit lands on the first frame because the enemy stands inside the trigger strike
            // with DamageMultiplier 1.5.
            Assert.Equal(24, e.damage.life);
            Assert.True(e.stunned);
            Assert.NotNull(GameObject.Find("damageCounterTextPopUp(Clone)"));
            // Push velocity is DragForce (3, 1) times DragMultiplierOnDamage 2, giving (6, 2).
            Assert.Equal(new Vector2(6, 2), e.velocity);
            Host.Step(2);
            // A few frames later the sprite tint is no longer white, so the damage flicker is
            // running.
            Assert.NotEqual(Color.white, e.GetComponent<SpriteRenderer>().material.color);
            Host.StepSeconds(0.3f);
            // The asserts expect the stun to outlast 0.3 s and be over by about 0.7 s. That window
            // holds StunnedDuration 0.3 plus additionalStun 0.2.
            Assert.True(e.stunned);
            Host.StepSeconds(0.4f);
            Assert.False(e.stunned);
            // A hit right after the stun ends leaves life at 24.
            e.TakeDamage(spikes, true);
            Assert.Equal(24, e.damage.life);
            Host.StepSeconds(0.6f);
            // After a further 0.6 s, defendingForward is the only change. The two calls, one from
            // each side, together cost 6 life.
            e.defendingForward = true;
            e.TakeDamage(spikes, true);
            e.TakeDamage(spikes, false);
            Assert.Equal(18, e.damage.life);
        }

        [Theory]
        [InlineData(CharacterBase.Damage.DeathAnimationType.OnlyFlickAndFall)]
        [InlineData(CharacterBase.Damage.DeathAnimationType.Animator)]
        public void KilledEnemyFallsOrPlaysDeathAndDropsLoot(CharacterBase.Damage.DeathAnimationType type)
        {
            EnemyBase e = null;
            Host.Build(() =>
            {
                Stage.Arena();
                e = Stage.Enemy<EnemyBase>(1.2f, life: 10);
                // Runs once per death type. DeathAnimation names the Animator state checked below.
                e.damage._DeathAnimationType = type;
                e.damage.DeathAnimation = "Death";
                var lot = e.damage.lotInstantiator = e.gameObject.AddComponent<LotInstantiator>();
                lot.InstantiationPoint = e.transform;
                // One loot slot whose only candidate is a Coin picked by a life range.
                lot.Vacancies = new[] { new LotInstantiator.Vacancy { candidateItem = new[] { new LotInstantiator.Vacancy.CandidateItem
                {
                    Item = Host.Prefab("Coin"), RelativeToLife = true, MinLifeRange = 90, MaxLifeRange = 100,
                } } } };
            });
            Host.Step(5);
            // The player's attack kills the 10-life enemy standing 1.2 to its right, and the enemy
            // is pushed away (velocity.x above 0).
            Stage.Tap("Fire1");
            bool animated = type == CharacterBase.Damage.DeathAnimationType.Animator;
            Assert.True(e.dead && e.velocity.x > 0);
            // The collider stays enabled and the Death state plays only for the Animator type.
            // OnlyFlickAndFall disables the collider instead.
            Assert.Equal(animated, e.GetComponent<Collider2D>().enabled);
            Assert.Equal(animated, e.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Death"));
            Assert.NotNull(GameObject.Find("Coin(Clone)"));
        }

        [Fact]
        public void AttackerTurnsHitsAndRests()
        {
            CharacterController2D p = null;
            AttackerEnemy e = null;
            Host.Build(() =>
            {
                p = Stage.Arena();
                p.transform.position = new Vector3(-1.5f, 0);
                e = Stage.Enemy<AttackerEnemy>(0);
                Stage.Hitbox(e);
                // Duration 0.5 s is the attack's length and Fatigue 0.5 s the rest that follows.
                // TargetLayer limits hits to the player layer.
                e.attack = new AttackerEnemy.Attack { animation = "Attack", Duration = 0.5f, Fatigue = 0.5f, TargetLayer = 1 << Stage.PlayerLayer };
                e.AttackTriggerArea = Stage.Area(1.5f, 2).Bounds;
                e.TurnBackTriggerArea = Stage.Area(-1.5f, 2).Bounds;
            });
            // The player stands in TurnBackTriggerArea behind the enemy, so within two frames the
            // enemy faces left and attacks, costing 10 life.
            Host.Step(2);
            Assert.True(!e.facingRight && e.Attacking);
            Assert.Equal(90, p.damage.life);
            // 0.6 s is past the 0.5 s Duration, so the attack has ended. Another 0.5 s covers the
            // Fatigue, and a new attack starts.
            Host.StepSeconds(0.6f);
            Assert.False(e.Attacking);
            Host.StepSeconds(0.5f);
            Assert.True(e.Attacking);
        }

        [Fact]
        public void PursuerChasesChainsMovesAndTurns()
        {
            CharacterController2D p = null;
            PursuerAttackerEnemy e = null;
            Host.Build(() =>
            {
                p = Stage.Arena();
                p.transform.position = new Vector3(4, 0);
                e = Stage.Enemy<PursuerAttackerEnemy>(0);
                Stage.Hitbox(e);
                // A 0.5 s Spin state whose root motion moves the enemy 4 units.
                e.GetComponent<Animator>().AddState("Spin", 0.5f, new Vector3(4, 0));
                e._pursuit.TargetLayer = 1 << Stage.PlayerLayer;
                e._pursuit.Duration = 1;
                e.ViewArea = Stage.Area(4, 8).Bounds;
                e.TurnBackTriggerArea = Stage.Area(-3, 4).Bounds;
                var bite = Stage.EnemyMove("Attack", true, Stage.Area(1, 1.5f));
                // Bite forwards to Spin between 0.3 and 0.6 s into the move. Its CallFunctions
                // switch on forward defence and root-motion rotation by method name.
                bite.ForwardList = new[] { new PursuerAttackerEnemy.Move.forward { ForwardTo = "Spin", minTimeToForward = 0.3f, maxTimeToForward = 0.6f } };
                bite.CallFunctions = new[] { new CallFunction { Target = e, Method = "EnableForwardDefense" }, new CallFunction { Target = e, Method = "EnableRootMotionRotation" } };
                var spin = Stage.EnemyMove("Spin", false);
                spin.animation.useRootMotion = true;
                e.moves = new[] { bite, spin };
            });
            // The player at x 4 is inside ViewArea, so the enemy targets it and runs right toward
            // it.
            Host.Step(5);
            Assert.True(e.Porsuiting && e.velocity.x > 0);
            Assert.Same(p, e.targetCharacter);
            Host.StepSeconds(0.7f);
            // By 0.7 s the bite has hit, both called functions have taken effect, and move index 1
            // (Spin) is current.
            Assert.Equal(90, p.damage.life);
            Assert.True(e.defendingForward && e.rootMotion.UseRootMotion);
            Assert.Equal(1, e.currentMove);
            float x = e.transform.position.x;
            Host.Step(5);
            // Five frames of Spin must carry the enemy more than 0.3 units right through root
            // motion.
            Assert.True(e.transform.position.x > x + 0.3f);
            Host.StepSeconds(0.5f);
            Assert.Equal(5, e.GetComponent<Rigidbody2D>().gravityScale);
            // The player is put 3 units behind and 0.5 up, in TurnBackTriggerArea, so the enemy
            // turns left.
            p.transform.position = e.transform.position + new Vector3(-3, 0.5f);
            Host.StepSeconds(0.5f);
            Assert.False(e.facingRight);
            // Far out of view for 1.5 s, longer than the 1 s pursuit Duration, the enemy gives up.
            p.transform.position = new Vector3(30, 0);
            Host.StepSeconds(1.5f);
            Assert.False(e.Porsuiting);
        }

        [Fact]
        public void GuarderKeepsItsAreaDefenderPatrolsBurnerGivesXp()
        {
            PursuerAttackerGuarderEnemy g = null;
            PorsuerAttackerDefenderEnemy d = null;
            PursuerAttackerBurnerEnemy b = null;
            CharacterController2D p = null;
            Host.Build(() =>
            {
                p = Stage.Arena();
                g = Stage.Enemy<PursuerAttackerGuarderEnemy>(-10);
                // GuardianArea spans x -12 to -8.
                g.GuardianArea = new Bounds(new Vector3(-10, 0), new Vector3(4, 2));
                d = Stage.Enemy<PorsuerAttackerDefenderEnemy>(4);
                d.ViewArea = new Bounds(Vector3.zero, new Vector3(20, 4));
                Stage.Box("Wall", new Vector3(7, 0), new Vector2(1, 4));
                b = Stage.Enemy<PursuerAttackerBurnerEnemy>(-20, life: 10);
            });
            float min = 0, max = -20;
            int turns = 0;
            // 300 frames track the guarder's extreme x and count the frames in which the defender
            // faces left.
            for (int i = 0; i < 300; i++)
            {
                Host.Step();
                min = Mathf.Min(min, g.transform.position.x);
                max = Mathf.Max(max, g.transform.position.x);
                turns += d.facingRight ? 0 : 1;
            }
            // The guarder must come within about one unit of each edge, -12 and -8, without
            // leaving the -13 to -7 band.
            Assert.True(min > -13 && min < -11 && max > -9 && max < -7);
            Assert.True(turns > 0 && d.velocity.x != 0);
            // A strike next to the 10-life burner, passed straight to TakeDamage, kills it and
            // credits its experience to the player.
            var hit = Stage.Strike<AttackCollider>(-21);
            Host.Step();
            b.TakeDamage(hit, false);
            Assert.True(b.dead && p.Experience == b.RewardInExperience);
        }

        [Fact]
        public void FireballFliesAsThrowerFacesAndExplodesOrDiesFar()
        {
            CharacterController2D p = null;
            EnemyBase e = null;
            Host.Build(() =>
            {
                p = Stage.Arena();
                e = Stage.Enemy<EnemyBase>(-5);
                var ball = Host.Prefab("Fireball");
                ball.AddComponent<Rigidbody2D>();
                ball.AddComponent<BoxCollider2D>().isTrigger = true;
                var shot = ball.AddComponent<Projectile>();
                shot.speed = 20;
                shot.DamageValue = 10;
                shot.collisionLayer = 1 << Stage.EnemyLayer;
                shot.explosionPrefab = Host.Prefab("Boom");
                // particles.main.duration is set to 1 s.
                var main = (shot.particles = ball.AddComponent<ParticleSystem>()).main;
                main.duration = 1;
                Throws(p, ball);
            });
            Host.Step(5);
            // Flip(false) turns the player left, so the fireball flies toward the enemy at x -5.
            p.Flip(false);
            Stage.Tap("Fire1");
            Host.StepSeconds(0.5f);
            // After half a second the enemy has lost life, a Boom clone exists, and the fireball
            // is still right of -5, so it stopped at the enemy.
            Assert.Equal(20, e.damage.life);
            Assert.NotNull(GameObject.Find("Boom(Clone)"));
            Assert.True(GameObject.Find("Fireball(Clone)").transform.position.x > -5);
            // Thrown right with nothing to hit, the fireball must still exist after 1 s and be
            // gone after 2 s.
            p.Flip(true);
            Host.StepSeconds(1);
            Stage.Tap("Fire1");
            Host.StepSeconds(1);
            Assert.NotNull(GameObject.Find("Fireball(Clone)"));
            Host.StepSeconds(1);
            Assert.Null(GameObject.Find("Fireball(Clone)"));
        }

        [Fact]
        public void BoomerangGoesWaitsAndReturnsToItsThrower()
        {
            CharacterController2D p = null;
            EnemyBase e = null;
            // A 0.01 s step is set before the build, so the position checks below can use tight
            // ranges.
            Host.DeltaTime = 0.01f;
            Host.Build(() =>
            {
                p = Stage.Arena();
                e = Stage.Enemy<EnemyBase>(3);
                var go = Host.Prefab("Boomerang");
                go.AddComponent<BoxCollider2D>().isTrigger = true;
                var b = go.AddComponent<Boomerang>();
                b.rb = go.GetComponent<Rigidbody2D>();
                b.GoingCurve = b.BackingCurve = AnimationCurve.Linear(0, 0, 1, 1);
                b.DistanceToBeTraveled = 5;
                b.TravelDuration = 0.5f;
                b.WaitingTimeToReturn = 0.3f;
                b.DamageValue = 10;
                Throws(p, go);
            });
            Host.Step(5);
            Stage.Tap("Fire1");
            var thrown = Object.FindObjectOfType<Boomerang>();
            Host.StepSeconds(0.6f);
            // The boomerang starts 1 unit right of the player (the Offset) and travels
            // DistanceToBeTraveled 5, so it rests near x 6 during its 0.3 s wait. It hit the enemy
            // at x 3 on the way out.
            Assert.InRange(thrown.transform.position.x, 5.9f, 6.1f);
            Assert.Equal(20, e.damage.life);
            // The thrower moves to x -2 while the boomerang waits.
            p.transform.position = new Vector3(-2, 0);
            float x = 0;
            // Records the boomerang's last x before it is destroyed, within 100 frames (1 s at
            // 0.01 s).
            for (int i = 0; i < 100 && thrown != null; i++)
            {
                x = thrown.transform.position.x;
                Host.Step();
            }
            // The boomerang must vanish within 0.1 of the thrower's new x, so it homes on where
            // the thrower is now. It hits the enemy again on the way back.
            Assert.True(thrown == null && x > -2.1f && x < -1.9f);
            Assert.Equal(10, e.damage.life);
        }
    }
}
