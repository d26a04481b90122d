/*
 * Drives enemy behaviour through a stepped world. Each test passes a lambda to Host.Build that
 * lays out boxes and enemies with Stage helpers, then advances time with Host.Step or
 * Host.StepSeconds and asserts on position, facing, state, activity or removal. Locals declared
 * before a build are assigned only inside that lambda, so they are read after it returns.
 * Destroyed Unity objects compare equal to null, which is how removal is checked.
 */
using System.Linq;
using DrareTor;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class EnemyTests : WorldTest
    {
        /// <summary>
        /// The cases are a walker that always turns at an edge, an NPC that always turns at an
        /// edge, and a walker that never does.
        /// </summary>
        [Theory]
        [InlineData(false, 100f)]
        [InlineData(true, 100f)]
        [InlineData(false, 0f)]
        public void WalkersTurnAtWallsAndByChanceAtAbysses(bool npc, float chance)
        {
            WalkerBase w = null;
            Host.Build(() =>
            {
                // The ledge is 6 wide at x 0, so it spans x -3 to 3 with its top at y -1. The wall
                // from x 3 to 4 closes the right end, which leaves the left end as the abyss.
                Stage.Box("Ledge", new Vector3(0, -1.5f), new Vector2(6, 1));
                Stage.Box("Wall", new Vector3(3.5f, 0), new Vector2(1, 4));
                w = npc ? Stage.Enemy<NPC>(0) : Stage.Enemy<WalkerEnemy>(0);
                w.flip.WhenFacingTheAbyss = chance;
                if (w is NPC n)
                {
                    // Walk times of 100 and a scope 100 wide keep the NPC's own timer and range
                    // from flipping it during the 200 steps, so only walls and edges cause turns.
                    n.Ai = new NPC.ai { walkTimeMinRange = 100, walkTimeMaxRange = 100, WalkScope = new Bounds(Vector3.zero, Vector3.one * 100) };
                }
            });
            int turns = 0;
            for (int i = 0; i < 200; i++)
            {
                bool right = w.facingRight;
                Host.Step();
                // Facing is sampled before and after each step, so every flip is counted exactly
                // once.
                turns += w.facingRight != right ? 1 : 0;
            }
            // A turning walker bounces between wall and edge at least three times and stays above
            // the ledge top. With chance 0 the wall gives its only flip and it then leaves the
            // ledge by the open end.
            Assert.True(chance > 0 ? turns >= 3 : turns == 1);
            Assert.Equal(chance > 0, w.transform.position.y > -1);
        }

        [Fact]
        public void NpcWalksIdlesTurnsAndHoldsInDialogue()
        {
            NPC n = null;
            Host.Build(() =>
            {
                Stage.Arena(false);
                n = Stage.Enemy<NPC>(0);
                // ProbabilityToFlip 100 with fixed 1 s walks and 0.5 s idles makes the sequence
                // repeatable: moving left, then facing right, then state 0 facing left again.
                n.Ai = new NPC.ai { walkTimeMinRange = 1, walkTimeMaxRange = 1, idleTimeMinRange = 0.5f, idleTimeMaxRange = 0.5f, ProbabilityToFlip = 100 };
                n.Ai.WalkScope = new Bounds(Vector3.zero, new Vector3(2, 2));
                n.Ai.dialogueBox = n.gameObject.AddComponent<DialogueBox>();
            });
            Host.Step(5);
            Assert.True(n.state == 1 && !n.facingRight && n.velocity.x < 0);
            Host.StepSeconds(0.5f);
            Assert.True(n.facingRight && n.transform.position.x > -2);
            Host.StepSeconds(0.5f);
            Assert.True(n.state == 0 && !n.facingRight);
            // x is captured before the dialogue starts so the next check can show the NPC stays
            // within 0.2 units while playing Idle.
            float x = n.transform.position.x;
            n.Ai.dialogueBox.running = true;
            Host.StepSeconds(0.6f);
            Assert.True(n.state == 1 && !n.facingRight && Mathf.Abs(n.transform.position.x - x) < 0.2f);
            Assert.True(n.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Idle"));
        }

        [Fact]
        public void BatWakesAndResetsWhenTheCameraIsFar()
        {
            Bat b = null;
            CharacterController2D p = null;
            Host.Build(() =>
            {
                p = Stage.Arena();
                b = Stage.Enemy<Bat>(0, 4);
                // Gravity is zeroed so the bat stays at its spawn point until the wake moves it.
                // The 5 degree roll checks that waking keeps its rotation.
                b.GetComponent<Rigidbody2D>().gravityScale = 0;
                b.transform.eulerAngles = new Vector3(0, 0, 5);
                b.GetComponent<Animator>().AddState("Wake", 0.5f, new Vector3(0, -4));
                b.wake.Trigger = Stage.Area(0, 4);
                b.wake.Trigger.Bounds.center = new Vector3(0, -4);
                // The wake uses root motion from the 0.5 s Wake state, which moves it by (0, -4),
                // so a woken bat ends up below its spawn height of 4.
                b.wake.animation = new MoveAnimation { Name = "Wake", duration = 0.5f, useRootMotion = true, AnimatorMediator = b };
            });
            Host.Step(10);
            Assert.True(b.waked && b.transform.position.y < 3.5f);
            Assert.Equal(5, b.transform.eulerAngles.z, 3);
            // Player and camera both move 50 units away, and after 0.5 s the bat must be asleep
            // again and back exactly at (0, 4).
            p.transform.position = new Vector3(50, 0);
            GameManager.instance.Camera.transform.position = new Vector3(50, 0, -10);
            Host.StepSeconds(0.5f);
            Assert.False(b.waked);
            Assert.Equal(new Vector3(0, 4), b.transform.position);
        }

        [Fact]
        public void SpiderPassesOneWaysClimbsAndDiesFalling()
        {
            ClimberSpider s = null;
            Host.Build(() =>
            {
                Stage.Arena(false);
                // The one-way platform at y 3 lies under the spider spawned at y 5.5. The wall
                // spans x 2 to 4 and y -1 to 2, so the spider meets its left face after landing.
                Stage.Box("OneWay", new Vector3(0, 3), new Vector2(6, 0.5f), Stage.OneWayLayer);
                Stage.Box("Wall", new Vector3(3, 0.5f), new Vector2(2, 3));
                s = Stage.Enemy<ClimberSpider>(0, 5.5f);
                s.climb.ScalableLayer = 1 << Stage.GroundLayer;
                s.climb.OnewayLayer = 1 << Stage.OneWayLayer;
                s.climb.ClimbingAnimation = "Climb";
            });
            Host.StepSeconds(0.9f);
            // In order, the spider has dropped through the one-way and walks right, then climbs
            // the wall's left face faster than 4.9 upward, then is over its top.
            Assert.True(s.transform.position.y < -0.4f && s.velocity.x > 0);
            Host.StepSeconds(0.6f);
            Assert.True(s.transform.position.y > -0.4f && s.transform.position.x < 1.6f && s.velocity.y > 4.9f);
            Host.StepSeconds(1.2f);
            Assert.True(s.transform.position.y > 2.4f && s.transform.position.x > 2.5f);
            // A 50-damage strike kills it mid-climb; it falls below y -1 and is destroyed within
            // the following 4 s.
            s.TakeDamage(Stage.Strike<EnemyAIAttackCollider>(0, 50), true);
            Host.StepSeconds(1);
            Assert.True(s.dead && s.transform.position.y < -1);
            Host.StepSeconds(4);
            Assert.True(s == null);
        }

        [Fact]
        public void MotherSpiderWebsUnlessStunnedOrDead()
        {
            WalkerEnemy w = null;
            Host.Build(() =>
            {
                Stage.Arena(false);
                w = Stage.Enemy<WalkerEnemy>(0);
                // With a web every 1 s there is one web by 1.05 s. A hit then stuns for 1.5 s, so
                // there is no new web by 2.05 s but a second one by 3.05 s. A 50-damage hit kills
                // it, and no web follows in 2 s.
                w.damage.StunnedDuration = 1.5f;
                var m = w.gameObject.AddComponent<MotherSpiderComplement>();
                m.walkerEnemy = w;
                m.ThrowWebEverySeconds = 1;
                m.WebPrefab = Host.Prefab("Web");
                m.Target = w.transform;
            });
            var hit = Stage.Strike<EnemyAIAttackCollider>(0);
            // Unity names instantiated copies with a (Clone) suffix, so this counts the web
            // instances that exist.
            int Webs() => Object.FindObjectsOfType<Transform>().Count(t => t.name == "Web(Clone)");
            Host.StepSeconds(1.05f);
            Assert.Equal(1, Webs());
            w.TakeDamage(hit, true);
            Host.StepSeconds(1);
            Assert.Equal(1, Webs());
            Host.StepSeconds(1);
            Assert.Equal(2, Webs());
            hit.DamageValue = 50;
            w.TakeDamage(hit, true);
            Host.StepSeconds(2);
            Assert.Equal(2, Webs());
        }

        [Fact]
        public void CullingAndStarterShowEnemiesNearThePlayer()
        {
            CharacterController2D p = null;
            EnemyBase culled = null, started = null;
            Host.Build(() =>
            {
                p = Stage.Arena();
                p.transform.position = new Vector3(-20, 0);
                // The culled enemy at x 0 shows only while the player is inside its 6 by 4 box:
                // hidden with the player at -20 and at 7, shown at -2.
                culled = Stage.Enemy<EnemyBase>(0);
                var c = culled.gameObject.AddComponent<CharacterCulling>();
                c.BoxSize = new Vector2(6, 4);
                c.PlayerLayer = 1 << Stage.PlayerLayer;
                started = Stage.Enemy<EnemyBase>(10);
                var st = started.gameObject.AddComponent<EnemyStarter>();
                st.StartTrigger = new Bounds(new Vector3(-3, 0), new Vector3(2, 4));
                st.PlayerLayer = 1 << Stage.PlayerLayer;
                st.DistanceFromCameraToDisable = 20;
            });
            var vcam = GameManager.instance.Camera.transform;
            Host.Step(2);
            Assert.False(culled.gameObject.activeSelf || started.gameObject.activeSelf);
            p.transform.position = new Vector3(-2, 0);
            Host.Step(2);
            Assert.True(culled.gameObject.activeSelf);
            p.transform.position = new Vector3(7, 0);
            Host.Step(2);
            Assert.True(!culled.gameObject.activeSelf && started.gameObject.activeSelf);
            // The started enemy is moved, then the camera goes 40 units away, beyond
            // DistanceFromCameraToDisable of 20, which disables it.
            started.transform.position = new Vector3(12, -0.5f);
            vcam.position = new Vector3(40, 0, -10);
            Host.Step(2);
            Assert.False(started.gameObject.activeSelf);
            // Once the camera has returned and the player re-enters the start area, the enemy is
            // active again at (10, -0.5), not where it was moved to.
            vcam.position = p.transform.position = new Vector3(20, 0);
            Host.Step(2);
            p.transform.position = new Vector3(7, 0);
            Host.Step(2);
            Assert.True(started.gameObject.activeSelf);
            Assert.Equal(new Vector3(10, -0.5f), started.transform.position);
        }
    }
}
