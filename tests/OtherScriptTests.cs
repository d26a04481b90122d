/*
 * Drives the player, character-motion and line-drawing scripts through a simulated host that steps
 * frames and fakes axes, buttons, touch and mouse input. The tests check the effects on
 * transforms, rigidbody velocities, animator parameters and spawned objects. Each test builds its
 * objects inside Host.Build, then steps frames so that setup has run before any input is applied.
 * Build and TouchJump bundle that setup and a full touch jump. Bullets collects spawned fireballs
 * by their clone name, so its count covers every live bullet in the scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class OtherScriptTests : WorldTest
    {
        /// <summary>
        /// Spawns the player at (0, 1), the height every landing check returns to. It then steps
        /// two frames so the player is initialised before input arrives. shotCooldown is forwarded
        /// to the stage builder, and the fireball test raises it to 0.1 so that the cooldown
        /// outlasts two back-to-back taps.
        /// </summary>
        static Player Build(float shotCooldown = 0.05f)
        {
            // Assigned inside the Build callback, so it stays null until Host.Build runs that
            // callback.
            Player p = null;
            Host.Build(() => p = Stage.SimplePlayer(new Vector3(0, 1), shotCooldown));
            Host.Step(2);
            return p;
        }

        static void TouchJump(Player p)
        {
            // Holds the touch jump for three frames and releases it, then steps once more so the
            // release is processed before the caller reads velocity.
            p.touch.PressJump();
            Host.Step(3);
            p.touch.ReleaseJump();
            Host.Step();
        }

        /// <summary>
        /// Unity names instantiated copies with a "(Clone)" suffix, so only spawned fireballs
        /// match.
        /// </summary>
        static GameObject[] Bullets() => Object.FindObjectsOfType<Transform>().Where(t => t.name == "Fireball(Clone)").Select(t => t.gameObject).ToArray();

        [Fact]
        public void Player_MovesByKeyOrTouch_DoubleJumps_HitsEnemyBG_AndShootsFireball()
        {
            var p = Build();
            var rb = p.GetComponent<Rigidbody2D>();
            // Full right axis for ten frames; the speed is asserted as a range rather than an
            // exact value.
            Host.SetAxis("Horizontal", 1);
            Host.Step(10);
            Assert.True(p.transform.position.x > 1.5f);
            Assert.InRange(rb.velocity.x, 7.5f, 8);
            // The key axis is cleared first so that only the touch value drives the leftward move,
            // which must also turn the player to a y angle of 180.
            Host.SetAxis("Horizontal", 0);
            p.touch.Move(-1);
            Host.Step(5);
            p.touch.Move(0);
            Host.Step();
            float x = p.transform.position.x;
            Assert.True(x < 1.2f, "the touch value moves left");
            Assert.Equal(180f, p.transform.eulerAngles.y, 3);

            // One unit left of the player, on the side it now faces, with 1 health so a single
            // melee tap destroys it; Unity's overloaded == null detects the destroyed object.
            EnemyBG enemy = null;
            Host.Build(() => enemy = Stage.EnemyBG(new Vector3(x - 1, 0.5f), 1));
            Stage.Tap("Fire1");
            Assert.True(enemy == null);
            Assert.True(p.GetComponent<Animator>().GetBool("Attack"));

            // The fireball must appear one unit ahead in the facing direction (x - 1) and inherit
            // the 180 degree turn.
            Stage.Tap("Fire2");
            var bullet = Assert.Single(Bullets());
            Assert.Equal(x - 1, bullet.transform.position.x, 3);
            Assert.Equal(180f, bullet.transform.eulerAngles.y, 3);

            // Ten frames after the ground jump the player must be above y 2 with upward speed
            // below 5, so the second TouchJump is an air jump that has to push speed back above 7.
            TouchJump(p);
            Host.Step(10);
            Assert.True(rb.velocity.y < 5 && p.transform.position.y > 2);
            TouchJump(p);
            Assert.True(rb.velocity.y > 7, "the air jump rises again");
            // A hundred frames lets the player fall and settle at its spawn height of 1.
            Host.Step(100);
            Assert.Equal(1f, p.transform.position.y, 2);
        }

        [Fact]
        public void Player_JumpsOnceFromGroundAndTwiceInAir_LandingRefills()
        {
            var p = Build();
            var rb = p.GetComponent<Rigidbody2D>();
            // Each round taps jump four times, eight frames apart. The first three taps must give
            // upward speed above 7 and the fourth must not, so one ground jump plus two air jumps
            // are allowed. The 150-frame wait lands the player, and the second round checks that
            // landing restores all three jumps.
            for (int round = 0; round < 2; round++)
            {
                for (int jump = 0; jump < 4; jump++)
                {
                    Stage.Tap("Jump");
                    Assert.Equal(jump < 3, rb.velocity.y > 7);
                    Host.Step(8);
                }
                Host.Step(150);
                Assert.Equal(1f, p.transform.position.y, 2);
            }
        }

        [Fact]
        public void Player_Melee_HitsEachEnemyInReachOncePerSwing_WithCooldown()
        {
            var p = Build();
            // With 0.1 here, an immediate second tap lands inside the wait, but a tap five frames
            // later does not.
            p.timeNextAttack = 0.1f;
            EnemyBG near = null, far = null, behind = null;
            Host.Build(() =>
            {
                // All three enemies have 2 health: one within reach ahead, one at the same
                // distance behind, and one three units ahead. Only near loses health, so the swing
                // reaches forward only and within a limited distance. The third tap kills near,
                // while far stays at 2.
                near = Stage.EnemyBG(new Vector3(1, 0.8f), 2);
                behind = Stage.EnemyBG(new Vector3(-1, 0.8f), 2);
                far = Stage.EnemyBG(new Vector3(3, 0.8f), 2);
            });
            Stage.Tap("Fire1");
            Assert.Equal(new[] { 1, 2, 2 }, new[] { near.health, behind.health, far.health });
            Stage.Tap("Fire1");
            Assert.Equal(1, near.health);
            Host.Step(5);
            Stage.Tap("Fire1");
            Assert.True(near == null, "the second hit after the cooldown kills it");
            Assert.Equal(2, far.health);
        }

        [Fact]
        public void Player_Fireball_CooldownBlocksTheNextShot_NoBulletNoCooldown()
        {
            var p = Build(0.1f);
            // The second tap falls inside the 0.1 cooldown and spawns nothing; after five frames a
            // third tap spawns a second bullet.
            Stage.Tap("Fire2");
            Stage.Tap("Fire2");
            Assert.Single(Bullets());
            Host.Step(5);
            Stage.Tap("Fire2");
            Assert.Equal(2, Bullets().Length);

            // With no prefab, taps spawn nothing and the timer must stay at or below zero, so a
            // failed shot does not start the cooldown.
            p.GetComponent<SpawnBullet>().bulletObject = null;
            Stage.Tap("Fire2");
            Stage.Tap("Fire2");
            Assert.Equal(2, Bullets().Length);
            Assert.True(p.GetComponent<SpawnBullet>().timer <= 0);
        }

        [Fact]
        public void CharacterMotion_FacesMoveDirection_AndDrivesWalk()
        {
            Animator an = null;
            Host.Build(() =>
            {
                var go = Stage.Object("Hero", Vector3.zero);
                an = Stage.Animator(go);
                go.AddComponent<CharacterMotion>();
            });
            var t = an.transform;
            // Each pair is a horizontal input and the y rotation expected one frame later. Zero
            // input keeps the last facing (180 after -0.5, 0 after 1), and Forward must equal the
            // absolute input.
            foreach (var (h, y) in new[] { (-0.5f, 180f), (0f, 180f), (1f, 0f), (0f, 0f) })
            {
                Host.SetAxis("Horizontal", h);
                Host.Step();
                Assert.Equal(y, t.localEulerAngles.y, 3);
                Assert.Equal(Mathf.Abs(h), an.GetFloat("Forward"));
            }
        }

        [Fact]
        public void LineCreator_MakesALinePerClick_WhichDrawsWhileHeldAndSimplifiesOnRelease()
        {
            Host.Build(() => Stage.LineCreator());
            for (int stroke = 0; stroke < 2; stroke++)
            {
                // The strokes start at (960, 540) and 108 pixels higher, moving 108 pixels right
                // per frame with a 0.1 pixel wobble on odd steps. The assertions below imply 108
                // pixels per world unit, with that point at the world origin.
                Host.MousePosition = new Vector3(960, 540 + 108 * stroke);
                Host.SetMouseButton(0, true);
                for (int i = 0; i < 5; i++)
                {
                    Host.Step();
                    Host.MousePosition += new Vector3(108, i % 2 * 0.1f);
                }
                Host.SetMouseButton(0, false);
                Host.Step();
            }
            // Ordered by height, so lines[i] is stroke i. Each line must sit at its stroke's start
            // height with its drawer disabled. The wobbling samples are reduced to two points at x
            // 1 and x 4, because sampling starts one frame after the press.
            var lines = Object.FindObjectsOfType<LineRenderer>().OrderBy(l => l.transform.position.y).ToArray();
            Assert.Equal(2, lines.Length);
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(new Vector3(0, i), lines[i].transform.position);
                Assert.False(lines[i].GetComponent<LineDrawer>().enabled);
                Assert.Equal(2, lines[i].positionCount);
                Assert.True((lines[i].GetPosition(0) - new Vector3(1, i)).magnitude < 0.01f, "drawing starts the frame after the click");
                Assert.True((lines[i].GetPosition(1) - new Vector3(4, i)).magnitude < 0.01f);
            }
        }
    }
}
