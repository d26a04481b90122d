/*
 * Tests the platformer player's walking, jumping, one-way platform drops, moves and combos, mana,
 * damage effects, death, revival and power-up loading. Each test builds a level with Stage.Level,
 * whose callback adjusts the player and scene before play. It then feeds axes and buttons to Host
 * and steps frames or seconds. The checks read velocity, AccumulatedSpeed, JumpCount, OnMove, and
 * the animator state through Plays. Damage comes from Stage.Hit placed beside the player. Timed
 * effects are checked after waits chosen to fall before and after they expire.
 */
using DrareTor;
using DrareTor.PlatformerProject;
using UnityEngine;
using Xunit;
using Move = DrareTor.CharacterController2D.Move;

namespace Tests
{
    public class PlayerTests : WorldTest
    {
        /// <summary>
        /// Compares the layer 0 animator state on the component's object with a state name.
        /// </summary>
        static bool Plays(Component c, string state) => c.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

        [Fact]
        public void WalkAcceleratesTurnsStopsAtAWallAndSlowsOrBurns()
        {
            // The wall is one unit wide at x -8, so its right face is at -7.5. An axis of 0.25
            // must not move the player at all.
            var p = Stage.Level(default, q => Stage.Box("Wall", new Vector3(-8, 2), new Vector2(1, 4)));
            Host.SetAxis("Horizontal", 0.25f);
            Host.Step(5);
            Assert.Equal(0, p.velocity.x);
            Host.SetAxis("Horizontal", 1);
            Host.Step(2);
            Assert.InRange(p.velocity.x, 1, 5);
            // After seven frames of full input the accumulated speed reaches 6 and Walk plays.
            Host.Step(5);
            Assert.True(p.AccumulatedSpeed == 6 && Plays(p, "Walk"));
            // Holding Fire1 while reversing keeps the player facing right and plays WalkBack at
            // -6. Releasing it flips the scale negative to face left.
            Stage.Hold("Fire1");
            Host.SetAxis("Horizontal", -1);
            Host.Step(10);
            Assert.True(p.facingRight && Plays(p, "WalkBack"));
            Assert.Equal(-6, p.AccumulatedSpeed, 3);
            Stage.Hold("Fire1", false);
            Host.Step(2);
            Assert.True(!p.facingRight && p.transform.localScale.x < 0 && Plays(p, "Walk"));
            // Slowness scales -6 to -4.2, or 70 percent. Burning with no input drives the speed to
            // -9, 1.5 times the walk speed.
            p.slowness = true;
            Host.Step(5);
            Assert.Equal(-4.2f, p.AccumulatedSpeed, 3);
            p.slowness = false;
            p.burning = true;
            Host.SetAxis("Horizontal", 0);
            Host.Step(5);
            Assert.Equal(-9, p.AccumulatedSpeed, 3);
            p.burning = false;
            Host.SetAxis("Horizontal", -1);
            // A hundred frames of walking left end against the wall with zero speed and Idle
            // playing; the range allows for the player's own width.
            Host.Step(100);
            Assert.InRange(p.transform.position.x, -7.01f, -6.5f);
            Assert.True(p.AccumulatedSpeed == 0 && Plays(p, "Idle"));
        }

        [Fact]
        public void JumpRisesHigherWhileHeldJumpsTwiceAndLands()
        {
            var hop = new AudioClip("Hop", 1);
            var p = Stage.Level(default, q => q.jump.JumpSfx = hop);
            // Holds jump for the given frames, then tracks the highest y over 100 frames. It
            // requires the player to have landed with JumpCount reset. A 30-frame hold must peak
            // more than one unit above a one-frame tap.
            float Peak(int held)
            {
                Stage.Hold("Jump");
                Host.Step(held);
                Stage.Hold("Jump", false);
                float top = 0;
                for (int i = 0; i < 100; i++)
                {
                    Host.Step();
                    top = Mathf.Max(top, p.transform.position.y);
                }
                Assert.True(p.JumpCount == 0 && !p.Jumping);
                return top;
            }
            Assert.True(Peak(1) + 1 < Peak(30));
            Assert.Contains(hop, AudioSingleton.instance.sfxChannel.Played);
            // A tap gives JumpCount 1. Holding again ten frames later makes the second jump, with
            // upward speed 19 to 20.4 and the Jump2 state.
            Stage.Tap("Jump");
            Assert.True(p.JumpCount == 1 && Plays(p, "Jump"));
            Host.Step(10);
            Stage.Hold("Jump");
            Host.Step();
            Assert.True(p.JumpCount == 2 && Plays(p, "Jump2"));
            Assert.InRange(p.velocity.y, 19, 20.4f);
            Stage.Hold("Jump", false);
            Host.Step(12);
            // A third jump is refused: the count stays at 2 and the speed stays below 15.
            Stage.Tap("Jump");
            Assert.True(p.JumpCount == 2 && p.velocity.y < 15);
            // A kinematic platform rising at 1 unit per second is assigned to the player; after 60
            // frames JumpCount must be back to 0.
            var lift = Stage.Object("Lift", default).AddComponent<MovingPlatform>();
            lift.rb = lift.gameObject.AddComponent<Rigidbody2D>();
            lift.rb.isKinematic = true;
            lift.rb.velocity = Vector2.up;
            p.MovingPlatform = lift;
            Host.Step(60);
            Assert.Equal(0, p.JumpCount);
        }

        [Theory]
        [InlineData(-1f, false, true)]
        [InlineData(0f, true, true)]
        [InlineData(0f, false, false)]
        public void DownAndJumpOrSwipeDropsThroughAOneWayPlatform(float vertical, bool swipe, bool drops)
        {
            Collider2D platform = null;
            // The player starts just above a thin one-way platform at y 3, whose layer is added to
            // the ground mask. Down plus jump, or a downward swipe, must drop the player through
            // to the floor at y 1. Jump alone leaves it resting on the platform at 4.1. In every
            // case collision with the platform must be active again afterwards.
            var p = Stage.Level(new Vector3(0, 3.1f), q =>
            {
                platform = Stage.Box("OneWay", new Vector3(0, 3), new Vector2(6, 0.2f), Stage.OneWayLayer);
                q.walk.GroundLayer |= 1 << Stage.OneWayLayer;
            });
            Host.SetAxis("Vertical", vertical);
            Host.SetAxis("Swipe", -1);
            Stage.Hold(swipe ? "Swipe" : "Jump");
            Host.Step(2);
            Stage.Hold(swipe ? "Swipe" : "Jump", false);
            Host.StepSeconds(1.5f);
            Assert.Equal(drops ? 1 : 4.1f, p.transform.position.y, 2);
            Assert.False(Physics2D.GetIgnoreCollision(p.GetComponent<Collider2D>(), platform));
        }

        [Fact]
        public void MovesSpendManaFireFacingForwardIntoTheComboAndChargeIntoAMove()
        {
            // Trigger projectile moving at speed 10 that collides with the ground layer.
            var ball = Host.Prefab("FireBall", g =>
            {
                g.AddComponent<Rigidbody2D>();
                g.AddComponent<BoxCollider2D>().isTrigger = true;
                var shot = g.AddComponent<Projectile>();
                shot.speed = 10;
                shot.collisionLayer = 1 << Stage.GroundLayer;
            });
            // Attack forwards to Attack2 when pressed 0.05 to 0.8 s into the move, switching no
            // earlier than 0.3 s, and forceCritical makes its hit critical. FireBall costs 5 mana
            // and spawns the projectile 1.5 units ahead. Holding Fire3 for 0.3 s charges into
            // FireBall.
            var p = Stage.Level(default, q =>
            {
                var attack = Stage.Attack();
                attack.Misc.forceCritical = true;
                attack.Forwards = new[] { new Move.forward { ForwardTo = "Attack2", MinTimeToInput = 0.05f, MaxTimeToInput = 0.8f, MinTimeToForward = 0.3f } };
                var second = Stage.Attack("Attack2");
                second.starter = false;
                var fire = Stage.Attack("FireBall", "Fire2");
                fire.animation = "Attack";
                fire.ManaCost = 5;
                fire.Instantiate = new[] { new InstantiateUtility.DelayedInstantiate { Prefab = ball, Offset = new Vector3(1.5f, 0) } };
                q.moves = new[] { attack, second, fire };
                q.GetComponent<Animator>().AddState("Attack2", 0.5f, default, q.GetComponentInChildren<AttackCollider>(true).gameObject);
                q.charge.Input = "Fire3";
                q.charge.duration = 0.3f;
                q.charge.ForwardToMove = "FireBall";
            });
            Stage.Tap("Fire1");
            Assert.True(p.OnMove && Plays(p, "Attack"));
            Assert.True(p.GetComponentInChildren<AttackCollider>().CriticalExpireTime > Time.time);
            Host.Step(3);
            // A tap three frames in is inside the input window, but the move is still 0. Attack2
            // starts only 0.25 s later, once MinTimeToForward has passed.
            Stage.Tap("Fire1");
            Assert.Equal(0, p.currentMove);
            Host.StepSeconds(0.25f);
            Assert.True(p.currentMove == 1 && Plays(p, "Attack2"));
            Host.StepSeconds(0.6f);
            Assert.False(p.OnMove);
            // After the combo ends a tap starts Attack again, and the tap 0.6 s later falls inside
            // its window, so Attack2 runs again.
            Stage.Tap("Fire1");
            Host.StepSeconds(0.6f);
            Stage.Tap("Fire1");
            Assert.True(p.currentMove == 1 && p.OnMove);
            Host.StepSeconds(0.6f);

            // Facing left, the fireball takes 5 of the 20 mana, leaving 15, and must fly at -10 on
            // the player's left side.
            p.Flip(false);
            Stage.Tap("Fire2");
            Assert.Equal(15, p.mana._Mana);
            var shot = Object.FindObjectOfType<Projectile>();
            Host.Step(2);
            Assert.True(shot.rb.velocity.x == -10 && shot.transform.position.x < p.transform.position.x - 1);

            Host.StepSeconds(0.6f);
            // A 0.2 s hold is under the 0.3 s charge and starts nothing. A 0.4 s hold starts
            // FireBall, spending 5 more mana (10 left) and adding the second projectile.
            foreach (float charge in new[] { 0.2f, 0.4f })
            {
                Stage.Hold("Fire3");
                Host.StepSeconds(charge);
                Stage.Hold("Fire3", false);
                Host.Step();
                Assert.Equal(charge > 0.3f, p.OnMove);
            }
            Assert.True(p.currentMove == 2 && p.mana._Mana == 10 && Object.FindObjectsOfType<Projectile>().Length == 2);
        }

        [Theory]
        [InlineData("none")]
        [InlineData("mana")]
        [InlineData("air")]
        [InlineData("fatigue")]
        [InlineData("chance")]
        [InlineData("area")]
        [InlineData("disabled")]
        public void MoveStartsOnlyWhenItsConditionsHold(string blocked)
        {
            // Each case blocks one condition. mana gives 4 against a cost of 5. air marks the move
            // as not grounded while the player stands. chance sets probability 0, disabled
            // disables it, and area puts the only enemy behind the player instead of inside the
            // trigger box at x 1.5. fatigue uses the move once and retries 0.6 s later, within its
            // 1 s fatigue.
            var m = Stage.Attack();
            m.ManaCost = 5;
            m.FatigueDuration = 1;
            m.grounded = blocked != "air";
            m.Probability = blocked == "chance" ? 0 : 100;
            m.Disable = blocked == "disabled";
            m.AreaTriggers = new[] { new Move.TriggerBox { Bounds = new Bounds(new Vector3(1.5f, 0), Vector3.one), TargetLayer = 1 << Stage.EnemyLayer } };
            var p = Stage.Level(default, q =>
            {
                q.moves = new[] { m };
                Stage.Box("Enemy", new Vector3(blocked == "area" ? -1.5f : 1.5f, 1), Vector2.one, Stage.EnemyLayer, true);
            });
            p.mana._Mana = blocked == "mana" ? 4 : 20;
            if (blocked == "fatigue")
            {
                Stage.Tap("Fire1");
                Host.StepSeconds(0.6f);
            }
            Stage.Tap("Fire1");
            Assert.Equal(blocked == "none", p.OnMove);
        }

        [Fact]
        public void AttackButtonActuatesTheActivatorInsteadOfAMove()
        {
            Switch lever = null;
            // A trigger box overlapping the player must register as its Activator. The first tap
            // flips the switch instead of attacking. After moving to x 5 the Activator clears and
            // the tap attacks, while the lever stays on.
            var p = Stage.Level(default, q =>
            {
                q.moves = new[] { Stage.Attack() };
                var box = Stage.Box("Switch", new Vector3(0, 1), new Vector2(1, 2), 0, true);
                lever = box.gameObject.AddComponent<Switch>();
                lever.animator = Stage.Animator(box.gameObject, "On", "Off");
                lever.SwitchedOnAnimation = "On";
                lever.SwitchedOffAnimation = "Off";
            });
            Assert.Same(lever, p.Activator);
            Stage.Tap("Fire1");
            Assert.True(lever.On && !p.OnMove);
            p.transform.position = new Vector3(5, 1);
            Host.Step(2);
            Stage.Tap("Fire1");
            Assert.True(p.Activator == null && lever.On && p.OnMove);
        }

        [Fact]
        public void HitHurtsKnocksBackStunsAndPlaysTheHurtSound()
        {
            var ouch = new AudioClip("Ouch", 1);
            // A 10 damage hit with drag (-4, 3) must leave life at 90, stun the player, and set
            // velocity to exactly the drag. Jump is refused while stunned, and a hurt sound and
            // damage popup appear. One second later the stun has ended and the knock-back has
            // carried the player left of -0.5.
            var p = Stage.Level(default, q =>
            {
                q.damage.HurtSfx = new[] { ouch };
                q.damage.StunnedDuration = 0.3f;
            });
            Stage.Hit(new Vector3(0.8f, 1), 10).DragForce = new Vector2(-4, 3);
            Host.Step();
            Assert.True(p.damage.life == 90 && p.stunned);
            Assert.Equal(new Vector2(-4, 3), p.velocity);
            Stage.Tap("Jump");
            Assert.Equal(0, p.JumpCount);
            Assert.Contains(ouch, AudioSingleton.instance.sfxChannel.Played);
            Assert.NotNull(GameObject.Find("PlayerDamageCounterPopUp(Clone)"));
            Host.StepSeconds(1);
            Assert.True(!p.stunned && p.transform.position.x < -0.5f);
        }

        [Theory]
        [InlineData("Glue", -0.1f, 0.1f)]
        [InlineData("FlameDamage", 2, 9)]
        [InlineData("Dizziness", -9, -1)]
        [InlineData("Paralysis", -0.1f, 0.1f)]
        public void SpecialDamageGluesBurnsDizziesOrParalysesThenSlows(string flag, float minX, float maxX)
        {
            // With the right axis held, glue and paralysis keep x near 0, burning carries the
            // player forward to 2..9, and dizziness reverses it to -9..-1. After 1.1 s in total
            // the effect has ended, and only paralysis leaves slowness behind. Two more hits 0.6 s
            // apart must leave the effect active again, except glue.
            var p = Stage.Level(default, q => q.damage.FlickBySeconds = 0);
            Stage.Hit(new Vector3(0.8f, 1), 1, flag);
            Host.Step();
            System.Func<bool> on = flag == "Glue" ? () => p.glued : flag == "FlameDamage" ? () => p.burning : flag == "Dizziness" ? () => p.Dizziness : () => p.Paralysis;
            Assert.True(on());
            Host.SetAxis("Horizontal", 1);
            Host.StepSeconds(0.5f);
            Assert.InRange(p.transform.position.x, minX, maxX);
            Host.StepSeconds(0.6f);
            Assert.True(!on() && p.slowness == (flag == "Paralysis"));
            for (int i = 0; i < 2; i++)
            {
                Stage.Hit(p.transform.position, 1, flag);
                Host.StepSeconds(0.6f);
            }
            Assert.Equal(flag != "Glue", on());
        }

        [Theory]
        [InlineData(10)]
        [InlineData(9.99f)]
        public void KillingHitStopsCameraAndMusicThenCallsTheRevivePanel(float hit)
        {
            CallablePanel panel = null;
            // Both a 10 and a 9.99 flame hit on 10 life must kill within one frame and leave life
            // at 0. Death stops the camera and the music. The revive panel is still hidden after
            // 0.7 s and shown with time paused after 0.9 s.
            var p = Stage.Level(default, q =>
            {
                q.damage.life = 10;
                q.damage._DeathAnimationType = CharacterBase.Damage.DeathAnimationType.Animator;
                q.damage.DeathDuration = 1;
                panel = Stage.Panel("Revive");
            });
            var music = AudioSingleton.instance.musicChannel;
            music.clip = new AudioClip("Song", 100);
            music.Play();
            Stage.Hit(new Vector3(0.8f, 1), hit, "FlameDamage");
            Host.Step();
            Assert.True(p.dead && p.damage.life == 0 && Plays(p, "Death"));
            Assert.False(GameManager.instance.Camera.enabled || music.isPlaying);
            Host.StepSeconds(0.7f);
            Assert.False(panel.gameObject.activeSelf);
            Host.StepSeconds(0.2f);
            Assert.True(panel.gameObject.activeSelf && Time.timeScale == 0);
        }

        [Fact]
        public void ReviveWithoutACheckpointRestartsTheLevel()
        {
            // Without a checkpoint, reviving reloads the registered Level scene. The old player is
            // destroyed and the manager holds a new one.
            Host.RegisterScene("Level", () => Stage.Scene());
            Host.LoadScene("Level");
            var p = GameManager.instance.Player;
            p.CheckToCheckPointAndUseOrRestartLevel();
            Assert.True(p == null && GameManager.instance.Player != null);
        }

        [Fact]
        public void ReviveAtTheCheckpointRefillsAndRidesItsElevator()
        {
            Elevator lift = null;
            CallablePanel panel = null;
            // A checkpoint elevator at x 10 with its grab point at (10, 1.5) becomes
            // LastCheckpoint during the build. After death with mana drained, revival must restore
            // 100 life and 20 mana, count one resurrection and place the player at the grab point.
            // Within 0.6 s the cutscene mode ends, the player is unparented and the camera is on;
            // 1.5 s later the player stands at y 1.
            var p = Stage.Level(default, q =>
            {
                panel = Stage.Panel("Revive");
                var go = Stage.Object("Lift", new Vector3(10, 1));
                lift = go.AddComponent<Elevator>();
                lift.type = Elevator.elevatorType.CheckPoint;
                lift.animator = Stage.Animator(go, "Up", "Down");
                lift.Iddle = "Idle";
                lift.GoingUp = "Up";
                lift.GoingDown = "Down";
                lift.GoingUpDuration = 0.5f;
                lift.playerGrabPosition = Stage.Object("Grab", new Vector3(10, 1.5f), go.transform).transform;
            });
            Assert.Same(lift, CheckPoint.LastCheckpoint);
            p.mana._Mana = 0;
            Stage.Hit(new Vector3(0.8f, 1), 100);
            Host.StepSeconds(2.1f);
            Assert.True(p.dead && panel.gameObject.activeSelf);
            panel.Close();
            p.CheckToCheckPointAndUseOrRestartLevel();
            Assert.True(!p.dead && p.damage.life == 100 && p.mana._Mana == 20 && p.ressurrection.ressurectionTimesInThisLevel == 1);
            Assert.Equal(new Vector3(10, 1.5f), p.transform.position);
            Host.StepSeconds(0.6f);
            Assert.True(!p.rootMotion.CutsceneMode && p.transform.parent == null && GameManager.instance.Camera.enabled);
            Host.StepSeconds(1.5f);
            Assert.Equal(1, p.transform.position.y, 2);
        }

        [Fact]
        public void RessurectTouchKeepsARespawnMarkAndRevivesThere()
        {
            RessurectTouch touch = null;
            var p = Stage.Level(default, q =>
            {
                touch = Stage.Object("Touch", Vector3.zero).AddComponent<RessurectTouch>();
                touch.btn_ressurect = Stage.Hidden("ReviveButton");
            });
            // The player visits x 31 and then x 20 before dying, and after revival the player must
            // be back at 31, so the later, lower x does not replace the mark.
            p.transform.position = new Vector3(31, 1);
            Host.Step(2);
            p.transform.position = new Vector3(20, 1);
            Host.Step(2);
            Stage.Hit(new Vector3(20.8f, 1), 100);
            Host.Step(30);
            // Resurect shows the button; CheckpointMark then revives with full life and hides it.
            touch.Resurect();
            Assert.True(touch.btn_ressurect.activeSelf);
            touch.CheckpointMark();
            Assert.True(!p.dead && p.damage.life == 100 && !touch.btn_ressurect.activeSelf);
            Host.Step(10);
            Assert.True(p.transform.position == new Vector3(31, 1) && GameManager.instance.Camera.enabled);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(0)]
        public void SkillChangerSwapsMovesAndPowerUpLoaderAppliesStoredBoosts(int n)
        {
            // n 1 stores 3 of each key, with Boost_Juice at 999999999; n 0 stores nothing.
            if (n == 1)
            {
                foreach (var key in new[] { "PowerUp.FireBall", "Boost_Apple", "boost_chip1", "boost_ sandwich1", "Boost_Juice" })
                {
                    PlayerPrefs.SetInt(key, key == "Boost_Juice" ? 999999999 : 3);
                }
            }
            var fire = Stage.Attack("FireBall 1", "Fire2");
            fire.Disable = true;
            var critical = Stage.Attack();
            critical.Misc.forceCritical = true;
            critical.Probability = 50;
            critical.Disable = true;
            PowerUpUI hud = null;
            SkillChanger skill = null;
            GameObject[] shown = null;
            var p = Stage.Level(default, q =>
            {
                q.moves = new[] { critical, fire };
                hud = Stage.Object("HUD", Vector3.zero).AddComponent<PowerUpUI>();
                shown = new[] { hud.PowerUpButton = Stage.Object("Button", Vector3.zero), hud.ManaBar = Stage.Object("Bar", Vector3.zero),
                    hud.ManaBarShadow = Stage.Object("Shadow", Vector3.zero), hud.PowerUp_Fireball_Icon = Stage.Hidden("Fire"),
                    hud.Bosst_Apple_Icon = Stage.Hidden("Apple"), hud.Bosst_Chip_Icon = Stage.Hidden("Chip"),
                    hud.Bosst_Critical_Icon = Stage.Hidden("Critical"), hud.Bosst_Juice_Icon = Stage.Hidden("Juice") };
                Stage.Object("Loader", Vector3.zero).AddComponent<PowerUpLoader>();
                skill = Stage.Object("Skill", Vector3.zero).AddComponent<SkillChanger>();
                skill.SkillsToEnable = new[] { "Attack" };
                skill.SkillsToDisable = new[] { "FireBall 1" };
            });
            // Stored boosts must enable the fireball and set hasPowerUp. They must also raise
            // critical probability by 2, max and current life by 2, max mana by 1 and attack
            // damage by 1, and show every HUD object. FireBall and Apple counts drop from 3 to 2,
            // and the Juice count is unchanged.
            Assert.True(fire.Disable != (n == 1) && p.hasPowerUp == (n == 1) && critical.Probability == 50 + 2 * n);
            Assert.True(p.damage.MaxLife == 100 + 2 * n && p.damage.life == 100 + 2 * n && p.mana.maxMana == 20 + n);
            Assert.Equal(n, p.GetComponentInChildren<AttackCollider>(true).AddDamage);
            Assert.All(shown, go => Assert.Equal(n == 1, go.activeSelf));
            Assert.Equal(2 * n, PlayerPrefs.GetInt("PowerUp.FireBall"));
            Assert.Equal(2 * n, PlayerPrefs.GetInt("Boost_Apple"));
            Assert.Equal(n * 999999999, PlayerPrefs.GetInt("Boost_Juice"));
            // Disables FireBall 1 and enables Attack, the name the critical move carries here.
            skill.OnPointerDown(null);
            Assert.True(fire.Disable && !critical.Disable);
        }
    }
}
