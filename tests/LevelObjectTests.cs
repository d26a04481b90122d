/*
 * Tests interactive level pieces: elevators, checkpoints, doors, switches, laser cannon and
 * mirrors, springs, draggable boxes, secret areas, fall restarts, the level map and the camera.
 * Level builds audio, a manager and a ground 40 wide whose top is at y -1, and places the player.
 * Input comes from Host.SetAxis and Stage.Tap("Fire1"). The player's Activator shows which object
 * a Fire1 press would act on, and CurrentState shows elevator progress.
 */
using DrareTor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LevelObjectTests : WorldTest
    {
        static CharacterController2D Level(Vector3 playerAt)
        {
            Stage.Audio();
            Stage.Manager();
            Stage.Box("Ground", new Vector3(0, -1.5f), new Vector2(40, 1));
            return Stage.Player(playerAt);
        }

        [Fact]
        public void EnterElevatorCarriesThePlayerInAndIsTheCheckpoint()
        {
            CharacterController2D p = null;
            Elevator e = null;
            Host.Build(() =>
            {
                // The enter elevator at x 3 becomes the checkpoint at once.
                p = Level(new Vector3(-5, 0));
                e = Stage.Elevator(Elevator.elevatorType.Enter, new Vector3(3, -1));
            });
            Host.Step();
            Assert.Same(e, CheckPoint.LastCheckpoint);
            // While carried, the player is parented to playerGrabPosition with physics off. After
            // 0.5 s it is released at x 3 with physics back on, and 1.2 s later the elevator has
            // reached state 0.
            Assert.Same(e.playerGrabPosition, p.transform.parent);
            Assert.False(p.GetComponent<Rigidbody2D>().simulated);
            Host.StepSeconds(0.5f);
            Assert.Null(p.transform.parent);
            Assert.True(p.GetComponent<Rigidbody2D>().simulated);
            Assert.Equal(3, p.transform.position.x, 2);
            Host.StepSeconds(1.2f);
            Assert.Equal(0, e.CurrentState);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ExitElevatorRisesWaitsAndCarriesThePlayerOut(bool scorePanel)
        {
            // "Next" is registered so the elevator's scene change can be seen through its
            // NextLevel object.
            Host.RegisterScene("Next", () => Stage.Object("NextLevel", Vector3.zero));
            CharacterController2D p = null;
            Elevator e = null;
            ScorePanel panel = null;
            Host.Build(() =>
            {
                p = Level(Vector3.zero);
                e = Stage.Elevator(Elevator.elevatorType.Exit, Vector3.zero);
                e.ToScene = "Next";
                panel = scorePanel ? Stage.ScorePanel() : null;
            });
            // The exit elevator goes to state 1, then after 0.5 s to state 2; only in state 2 is
            // it the player's Activator.
            Host.Step(2);
            Assert.Equal(1, e.CurrentState);
            Assert.Null(p.Activator);
            Host.StepSeconds(0.5f);
            Assert.Equal(2, e.CurrentState);
            Assert.Same(e, p.Activator);
            AudioSingleton.instance.musicChannel.clip = new AudioClip("Song", 100);
            AudioSingleton.instance.musicChannel.Play();
            // Fire1 freezes the player and stops the music. The player is then carried, and after
            // 1.6 s in all either the next scene has loaded or the score panel is showing instead.
            Stage.Tap("Fire1");
            Assert.False(p.GetComponent<Rigidbody2D>().simulated);
            Assert.False(AudioSingleton.instance.musicChannel.isPlaying);
            Host.StepSeconds(1f);
            Assert.Same(e.playerGrabPosition, p.transform.parent);
            Host.StepSeconds(0.6f);
            Assert.Equal(!scorePanel, GameObject.Find("NextLevel") != null);
            Assert.Equal(scorePanel, panel != null && panel.gameObject.activeSelf);
        }

        [Fact]
        public void ExitElevatorClosesWhenThePlayerLeavesItsEntryArea()
        {
            CharacterController2D p = null;
            Elevator e = null;
            Host.Build(() =>
            {
                p = Level(Vector3.zero);
                e = Stage.Elevator(Elevator.elevatorType.Exit, Vector3.zero);
            });
            Host.StepSeconds(0.6f);
            // Moving to x 1.2 takes the player out of the entry area, which clears the Activator
            // and puts the elevator in state 4. Actuate then returns it to state 1 without
            // carrying the player.
            p.transform.position = new Vector3(1.2f, 0);
            Host.Step(2);
            Assert.Null(p.Activator);
            Assert.Equal(4, e.CurrentState);
            e.Actuate();
            Host.StepSeconds(0.6f);
            Assert.Null(p.transform.parent);
            Assert.Equal(1, e.CurrentState);
        }

        [Fact]
        public void CheckPointSlidesToSupportedGroundAndBecomesAnElevatorOnLanding()
        {
            var effect = Host.Prefab("Effect");
            var elevatorPrefab = Host.Prefab("CheckpointElevator");
            // The elevator is configured on the prefab before the build, so the copy spawned on
            // landing has it.
            Stage.Elevator(Elevator.elevatorType.CheckPoint, Vector3.zero, elevatorPrefab.transform);
            CheckPoint cp = null;
            Host.Build(() =>
            {
                // The ledge spans x -2 to 2 with its top at -0.5, and the tile covers x 0.5 to
                // 1.5. The checkpoint dropped at x 2.4 is expected at x 1 after one step.
                Stage.Box("Ledge", new Vector3(0, -1), new Vector2(4, 1));
                Stage.Box("Tile", new Vector3(1, -1), new Vector2(1, 1));
                var go = Stage.Object("CheckPoint", new Vector3(2.4f, 1));
                go.AddComponent<Rigidbody2D>();
                go.AddComponent<BoxCollider2D>();
                cp = go.AddComponent<CheckPoint>();
                cp.Effect = effect;
                cp.Elevator = elevatorPrefab;
                cp.GroundLayer = 1 << Stage.GroundLayer;
            });
            Host.Step();
            Assert.Equal(1, cp.transform.position.x, 3);
            // After 0.6 s the effect has spawned, but the checkpoint is not yet the last
            // checkpoint.
            Host.StepSeconds(0.6f);
            Assert.NotNull(GameObject.Find("Effect(Clone)"));
            Assert.True(CheckPoint.LastCheckpoint == null);
            // After another 0.5 s the checkpoint is replaced by a single elevator copy at (1,
            // -0.5), which becomes the last checkpoint.
            Host.StepSeconds(0.5f);
            Assert.True(cp == null);
            Assert.Single(Object.FindObjectsOfType<Elevator>());
            var elevator = GameObject.Find("CheckpointElevator(Clone)");
            Assert.Same(elevator.GetComponentInChildren<Elevator>(), CheckPoint.LastCheckpoint);
            Assert.True(Vector3.Distance(new Vector3(1, -0.5f), elevator.transform.position) < 0.01f);
        }

        [Fact]
        public void DoorIsTheActivatorWhilePlayerIsInsideTogglesAndRunsItsCallsAfterTheAnimation()
        {
            CharacterController2D p = null;
            Door door = null, locked = null;
            Host.Build(() =>
            {
                p = Level(Vector3.zero);
                door = Stage.Actuable<Door>(new Vector3(3, 0));
                locked = Stage.Actuable<Door>(new Vector3(-10, 0));
                locked.locked = true;
                locked.maxTimesToOpen = 1;
                door.CallsWhenTheDoorHasBeenOpened = Stage.Call(locked, "UnlockTheDoor");
            });
            // The player walks right for 0.3 s and stops, which brings it into the door at x 3.
            Host.SetAxis("Horizontal", 1);
            Host.StepSeconds(0.3f);
            Host.SetAxis("Horizontal", 0);
            Host.StepSeconds(0.3f);
            Assert.Same(door, p.Activator);
            // While locked, Actuate does not open the door.
            locked.Actuate();
            Assert.False(locked.Openned);
            Stage.Tap("Fire1");
            Assert.True(door.Openned);
            Assert.True(door.animator.GetCurrentAnimatorStateInfo(0).IsName("Open"));
            // The door's calls run only once its animation ends: the other door is still locked at
            // 0.4 s and unlocked by 0.6 s.
            Host.StepSeconds(0.4f);
            Assert.True(locked.locked);
            Host.StepSeconds(0.2f);
            Assert.False(locked.locked);
            // With maxTimesToOpen 1 the second Actuate leaves the door open.
            locked.Actuate();
            locked.Actuate();
            Assert.True(locked.Openned);
            Stage.Tap("Fire1");
            Assert.False(door.Openned);
            // At x -3 the player is out of the door's area, so the Activator clears.
            p.transform.position = new Vector3(-3, 0);
            Host.Step(2);
            Assert.Null(p.Activator);
        }

        [Fact]
        public void SwitchTogglesUpToItsMaximumAndRunsItsCalls()
        {
            CharacterController2D p = null;
            Switch sw = null;
            Door door = null;
            Host.Build(() =>
            {
                p = Level(Vector3.zero);
                sw = Stage.Actuable<Switch>(Vector3.zero);
                door = Stage.Actuable<Door>(new Vector3(-10, 0));
                door.locked = true;
                // Calls can target a GameObject or a component.
                sw.CallWhenSwitchedOn = Stage.Call(door.gameObject, "UnlockTheDoor");
                sw.CallWhenSwitchedOff = Stage.Call(door, "Actuate");
            });
            Host.Step(2);
            Assert.Same(sw, p.Activator);
            // Switching on unlocks the door; switching off calls Actuate, which opens it. A third
            // tap leaves the switch off, so it toggles at most twice.
            Stage.Tap("Fire1");
            Assert.True(sw.On);
            Host.StepSeconds(0.6f);
            Assert.False(door.locked);
            Stage.Tap("Fire1");
            Host.StepSeconds(0.6f);
            Assert.False(sw.On);
            Assert.True(door.Openned);
            Stage.Tap("Fire1");
            Assert.False(sw.On);
        }

        [Fact]
        public void CannonFiresLasersThatReflectOffMirrorsTripSwitchesOnceAndFade()
        {
            Door door = null;
            Host.Build(() =>
            {
                var cannon = Stage.Object("Cannon", Vector3.zero).AddComponent<Cannon>();
                cannon.EmissionPosition = cannon.transform;
                cannon.laser = Stage.LaserPrefab();
                cannon.Cadence = 1.5f;
                // The laser travels right from the origin and meets the mirror at (5, -0.3), which
                // is turned to 315 degrees. From there it is sent upward toward the switch at
                // (4.5, 5).
                Stage.OnMirrorLayer<RotatingMirror>(new Vector3(5, -0.3f)).transform.eulerAngles = new Vector3(0, 0, 315);
                door = Stage.Actuable<Door>(new Vector3(0, 10));
                Stage.OnMirrorLayer<LaserSwitch>(new Vector3(4.5f, 5)).CallWhenLaserCollide = Stage.Call(door, "Actuate");
            });
            Host.Step(5);
            var laser = Object.FindObjectOfType<Laser>();
            Assert.True(laser.transform.position.x > 1);
            Host.StepSeconds(0.4f);
            Assert.True(laser.transform.position.y > 1);
            Host.StepSeconds(0.5f);
            // When the laser stops at y 4.5 it has tripped the switch, opened the door, hidden its
            // line and started fading its cap.
            Assert.Equal(4.5f, laser.transform.position.y, 2);
            Assert.True(door.Openned);
            Assert.False(laser.lineRenderer.enabled);
            Assert.True(laser.laserCap.color.a < 1);
            Host.StepSeconds(0.7f);
            // With a cadence of 1.5 s a second laser exists by about 1.6 s. Its hit actuates the
            // door again, so when the first laser is gone the door is closed.
            Assert.Equal(2, Object.FindObjectsOfType<Laser>().Length);
            Host.StepSeconds(1.5f);
            Assert.True(laser == null);
            Assert.False(door.Openned);
        }

        [Fact]
        public void MirrorTurnsAwayFromTheAttackThatHitsIt()
        {
            CharacterController2D p = null;
            RotatingMirror mirror = null;
            Host.Build(() =>
            {
                p = Level(Vector3.zero);
                // A single attack move is given to the player so Fire1 strikes the mirror 1.5
                // units to the right.
                p.moves = new[] { Stage.Attack() };
                mirror = Stage.OnMirrorLayer<RotatingMirror>(new Vector3(1.5f, 0));
                mirror.RotationDuration = 0.5f;
            });
            Stage.Tap("Fire1");
            Host.Step(5);
            Assert.True(mirror.Rotating);
            Host.StepSeconds(0.5f);
            Assert.False(mirror.Rotating);
            // The turn lasts RotationDuration and ends at 315 degrees.
            Assert.Equal(315, mirror.transform.eulerAngles.z, 2);
        }

        [Fact]
        public void SpringSquashesUnderThePlayerAndLaunchesIt()
        {
            CharacterController2D p = null;
            Springs spring = null;
            Host.Build(() =>
            {
                // The player drops from y 3 onto the spring, whose top is at y 0.
                p = Level(new Vector3(0, 3));
                var box = Stage.Box("Spring", new Vector3(0, -0.5f), Vector2.one, 0, true);
                spring = box.gameObject.AddComponent<Springs>();
                spring.Sprite = Stage.Object("Sprite", box.transform.position, box.transform).transform;
                spring.ReleasedPoint = Stage.Object("Released", new Vector3(0, 1.5f), box.transform).transform;
                spring.PressedPoint = Stage.Object("Pressed", Vector3.zero, box.transform).transform;
                spring.playerlayer = 1 << Stage.PlayerLayer;
            });
            float minScale = 1;
            // The lowest sprite scale over 20 steps is tracked, since the squash is brief.
            for (int i = 0; i < 20; i++)
            {
                Host.Step();
                minScale = Mathf.Min(minScale, spring.Sprite.localScale.y);
            }
            Assert.True(minScale < 0.1f);
            // Walking right while on the spring launches the player above y 1.5. The sprite scale
            // is back to 1 after 1.5 s.
            Host.SetAxis("Horizontal", 1);
            Host.StepSeconds(0.4f);
            Assert.True(p.transform.position.y > 1.5f);
            Host.StepSeconds(1.5f);
            Assert.Equal(1, spring.Sprite.localScale.y, 3);
        }

        [Fact]
        public void DragableBoxDragsWhilePushedAndRefreezes()
        {
            CharacterController2D p = null;
            DragableBox box = null;
            // Resting constraints freeze y and rotation. While dragged, only y stays frozen.
            var frozen = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
            Host.Build(() =>
            {
                p = Level(Vector3.zero);
                var go = Stage.Object("Box", new Vector3(2, -0.5f));
                go.AddComponent<BoxCollider2D>();
                box = go.AddComponent<DragableBox>();
                box.rb = go.AddComponent<Rigidbody2D>();
                box.rb.constraints = frozen;
                box.an = Stage.Animator(go);
                box.playerlayer = 1 << Stage.PlayerLayer;
                box.Delay = 0.06f;
            });
            Host.SetAxis("Horizontal", 1);
            Host.StepSeconds(0.3f);
            // Pushing for 0.3 s moves the box past x 2.5 with dragging on. After 0.2 s without
            // input the box is frozen again and dragging is off.
            Assert.True(box.transform.position.x > 2.5f);
            Assert.True(box.an.GetBool("dragging"));
            Assert.Equal(RigidbodyConstraints2D.FreezePositionY, box.rb.constraints);
            Host.SetAxis("Horizontal", 0);
            Host.StepSeconds(0.2f);
            Assert.False(box.an.GetBool("dragging"));
            Assert.Equal(frozen, box.rb.constraints);
        }

        [Fact]
        public void SecretAreaFadesItsTilesAndTipFadesInWhilePlayerIsInside()
        {
            CharacterController2D p = null;
            Tilemap tiles = null;
            CanvasGroup tip = null;
            Host.Build(() =>
            {
                p = Level(new Vector3(-5, 0));
                // The secret area and the tip share a 2 by 2 area at the origin, while the player
                // starts outside it at x -5.
                var secret = Stage.Box("Secret", new Vector3(0, 0), new Vector2(2, 2), 0, true).gameObject;
                tiles = secret.AddComponent<Tilemap>();
                tiles.color = new Color(1, 0.5f, 0.2f);
                secret.AddComponent<SecretArea>();
                var show = Stage.Box("Tip", new Vector3(0, 0), new Vector2(2, 2), 0, true).gameObject.AddComponent<ShowTip>();
                show.canvasGroup = tip = show.gameObject.AddComponent<CanvasGroup>();
                show.playerLayer = 1 << Stage.PlayerLayer;
            });
            Host.Step();
            Assert.Equal(0, tip.alpha);
            p.transform.position = Vector3.zero;
            Host.Step(2);
            // Inside, the tiles keep their colour at alpha 0.5 and the tip starts fading in. It is
            // fully shown after 3 s, and leaving restores the tiles and fades the tip back to 0.
            Assert.Equal(new Color(1, 0.5f, 0.2f, 0.5f), tiles.color);
            Assert.InRange(tip.alpha, 0.05f, 0.5f);
            Host.StepSeconds(3);
            Assert.True(tip.alpha >= 0.9999f);
            p.transform.position = new Vector3(5, 0);
            Host.Step(2);
            Assert.Equal(new Color(1, 0.5f, 0.2f), tiles.color);
            Host.StepSeconds(3);
            Assert.True(tip.alpha <= 0.0001f);
        }

        [Fact]
        public void FallingBelowTheLimitReloadsTheScene()
        {
            Host.RegisterScene("Level", () =>
            {
                // The player starts at x 30, past the ground's end at x 20, so it falls at once.
                Level(new Vector3(30, 0)).gameObject.AddComponent<RestartsWhenitFallsIntoTheAbyss>().YPositionToRestart = -5;
            });
            Host.LoadScene("Level");
            var first = GameManager.instance.Player;
            Host.StepSeconds(0.4f);
            // At 0.4 s it is below y -1 but still present. By 0.7 s it has passed -5, the scene
            // has reloaded, and a new player stands at x 30.
            Assert.True(first.transform.position.y < -1);
            Assert.True(first != null);
            Host.StepSeconds(0.3f);
            Assert.True(first == null);
            Assert.Equal(30, GameManager.instance.Player.transform.position.x);
            Assert.Equal("Level", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void LevelMapDrawsTheTaggedTilemapsAndClearsTheShadowWhereThePlayerHasBeen()
        {
            CharacterController2D p = null;
            LevelMap map = null;
            Host.Build(() =>
            {
                p = Level(new Vector3(2, 1));
                var main = Stage.Object("Middle", Vector3.zero).AddComponent<Tilemap>();
                main.tag = "MainGrid";
                var oneWays = Stage.Object("OneWays", Vector3.zero).AddComponent<Tilemap>();
                oneWays.tag = "Grids";
                // Main tiles cover x 0 to 9 on row 0 and one cell at (9, 3); the one-way map adds
                // (5, 3). The texture therefore spans 10 by 4 cells from both tagged maps.
                for (int x = 0; x < 10; x++)
                {
                    main.SetTile(new Vector3Int(x, 0, 0), new Tile());
                }
                main.SetTile(new Vector3Int(9, 3, 0), new Tile());
                oneWays.SetTile(new Vector3Int(5, 3, 0), new Tile());
                map = Stage.Object("Map", Vector3.zero).AddComponent<LevelMap>();
                map.MapImageUI = Stage.Object("MapImage", Vector3.zero).AddComponent<Image>();
                map.ShadowOverMapUI = Stage.Object("Shadow", Vector3.zero).AddComponent<Image>();
                map.BlockColor = Color.white;
                map.ShadowMapColor = Color.red;
                map.ViewSpaceSize = new Vector2Int(4, 2);
            });
            var tex = map.mapTexture;
            Assert.Equal((10, 4), (tex.width, tex.height));
            Assert.Equal(Color.white, tex.GetPixel(0, 0));
            Assert.Equal(Color.white, tex.GetPixel(5, 3));
            // Cells with no tile stay transparent.
            Assert.Equal(new Color(), tex.GetPixel(5, 2));
            Assert.Same(tex, map.MapImageUI.sprite.texture);
            // The player visits (2, 1), (8, 2) and (8, 3). Physics is turned off so each position
            // holds for the next step.
            foreach (var at in new[] { new Vector3(8, 2), new Vector3(8, 3) })
            {
                Host.Step();
                p.transform.position = at;
                p.GetComponent<Rigidbody2D>().simulated = false;
            }
            Host.Step();
            // With a 4 by 2 view, cells around the visited points clear, while (5, 3) and (9, 0)
            // stay shadowed.
            map.ApplyShadowMapCleaning();
            var shadow = map.ShadowMapTexture;
            Assert.Equal(new Color(), shadow.GetPixel(2, 1));
            Assert.Equal(new Color(), shadow.GetPixel(8, 2));
            Assert.Equal(Color.red, shadow.GetPixel(5, 3));
            Assert.Equal(Color.red, shadow.GetPixel(9, 0));
        }

        [Fact]
        public void VirtualCameraFollowsThePlayersCameraTargetAndManagerHoldsTheLevel()
        {
            CharacterController2D p = null;
            Transform target = null, hud = null;
            // Ten steps run before the build, so LevelStartTime is taken after world time has
            // advanced rather than at zero.
            Host.Step(10);
            Host.Build(() =>
            {
                Stage.Manager().Camera.gameObject.AddComponent<CinemachineAutoReferenceToFollow>();
                Stage.Box("Ground", new Vector3(0, -1.5f), new Vector2(40, 1));
                p = Stage.Player(new Vector3(2, 0));
                target = Stage.Object("CameraTarget", new Vector3(2, 1), p.transform).transform;
                hud = Stage.Object("HUD", Vector3.zero).AddComponent<HUD>().transform;
            });
            Assert.Same(p, GameManager.instance.Player);
            // CinemachineAutoReferenceToFollow points the camera at the player's CameraTarget
            // child.
            Assert.Same(target, GameManager.instance.Camera.Follow);
            Assert.Same(hud, HUD.rootTransform);
            Host.SetAxis("Horizontal", 1);
            Host.StepSeconds(0.5f);
            Assert.Equal(0.22f, GameManager.instance.LevelStartTime, 3);
            var cam = Camera.main.transform.position;
            Assert.True(p.transform.position.x > 3);
            // After walking right, the camera matches the player's x, the target's height of 1 and
            // a depth of -10.
            Assert.Equal(new Vector3(p.transform.position.x, 1, -10), cam);
        }
    }
}
