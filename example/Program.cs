/*
 * Builds the level in code from the game's own components, registers it with Host as "Level1",
 * loads it, then drives the player through it with scripted axis and button input and prints the
 * counters after each stage. BuildLevel and its helpers set the static fields player, goldText and
 * lifeText, which Report and the walk conditions read, so those run only after the scene is loaded
 * and stepped. Walk sets the horizontal axis to 1 and leaves it there, so consecutive walks keep
 * going right, and each stop that must stand still sets the axis back to 0 itself. The run ends by
 * printing the score panel's texts and the values saved in PlayerPrefs.
 */
using System;
using DrareTor;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part for one short level. It registers the level scene built from the
/// game's classes the way a scene file holds them, loads it, plays it with scripted input and prints
/// what the game's own classes computed on the way.
/// </summary>
public static class Program
{
    /// <summary>
    /// Layer numbers, not masks; masks are made as 1 &lt;&lt; layer, e.g. PlayerLayer 9 gives 512
    /// and GroundLayer 8 gives 256.
    /// </summary>
    const int GroundLayer = 8, PlayerLayer = 9, EnemyLayer = 10;

    /// <summary>
    /// Set by BuildPlayer when the scene is built; Report and every Walk condition read it.
    /// </summary>
    static CharacterController2D player;
    /// <summary>
    /// Set by BuildHud so Report can print what the HUD shows beside the values it reads directly.
    /// </summary>
    static Text goldText, lifeText;

    public static void Main()
    {
        // Prefabs the game loads by name, and the coin the chest drops.
        foreach (var popup in new[] { "damageCounterTextPopUp", "DamageCounterPopUp", "PlayerDamageCounterPopUp", "coinPopUp" })
        {
            Host.Prefab(popup, p => p.AddComponent<Text>());
        }
        // The chest's dropped coin: a body and a solid box so it falls and lands; its own value is
        // 0, and the loot entries in BuildLevel carry the 5 to 11 value range.
        var coinPrefab = Host.Prefab("coin", p => MakeCoin(p, 0, true));

        // BuildLevel runs as the scene's builder and captures the coin prefab made above.
        Host.RegisterScene("Level1", () => BuildLevel(coinPrefab));
        Host.LoadScene("Level1");
        // One step runs the new scene's objects before the first report reads from them.
        Host.Step();
        Report("Level loaded");

        // The player starts at x 0, so this passes the coins at 4.5 and 5.5 on the ground.
        Walk(() => player.transform.position.x >= 6);
        Report("Walked right over two coins");

        // Jump is held for 10 steps while the axis stays at 1, so the jump carries the player
        // right under the coin at (7.5, 4.5).
        Host.SetButton("Jump", true);
        Host.Step(10);
        Host.SetButton("Jump", false);
        Walk(() => player.grounded && player.transform.position.x > 9);
        Report("Jumped for the coin up high");

        // The chest's box (1 wide at x 13, no body) is a static solid spanning 12.5 to 13.5, so
        // the 1-wide player stops with its centre near 12, velocity.x drops to 0 and the condition
        // holds past 11.
        Walk(() => player.transform.position.x > 11 && player.velocity.x == 0);
        // Axis set to 0 before the attack so the player stands still while the move plays.
        Host.SetAxis("Horizontal", 0);
        Tap("Fire1");
        Host.StepSeconds(0.6f);
        Report("Attacked the chest");

        // Waits for the chest's 0.5 s break and for the coins launched straight up to fall back
        // before walking over them.
        Host.StepSeconds(1.5f);
        Walk(() => player.transform.position.x >= 17.5f);
        Report("Picked up the chest's coins");

        // At x 19.2 the attack box, 1 unit ahead of the player's centre and 1 wide, spans 19.7 to
        // 20.7 and overlaps the enemy's box at 20.5 to 21.5; its 10 damage matches the enemy's
        // life of 10.
        Walk(() => player.transform.position.x >= 19.2f);
        Host.SetAxis("Horizontal", 0);
        Host.StepSeconds(0.5f);
        Tap("Fire1");
        Host.StepSeconds(1);
        var enemy = UnityEngine.Object.FindObjectOfType<AttackerEnemy>();
        Report("Met the enemy (its life " + enemy.damage.life + ", dead " + enemy.dead + ")");

        // The elevator's entry box, 1 wide at x 30, spans 29.5 to 30.5, and the player's box at
        // 29.8 spans 29.3 to 30.3, so the two overlap.
        Walk(() => player.transform.position.x >= 29.8f);
        Host.SetAxis("Horizontal", 0);
        Host.StepSeconds(1);
        Console.WriteLine("In the exit elevator's entry; the player's activator is the elevator: " + (player.Activator is Elevator));
        // The attack button is also what the player presses inside the elevator's entry.
        Tap("Fire1");
        Host.StepSeconds(5);
        Report("Rode the exit elevator");

        var score = ScorePanel.instance;
        Console.WriteLine("Score panel shown: " + score.gameObject.activeSelf + "; time " + score._TimeCounter.text + ", chests "
            + score._ChestCounter.text + ", puppies " + score._BabyDogCounter.text + ", gold gained " + score._GoldCounter.text
            + ", stars' alpha " + score.Star1.alpha + "/" + score.Star2.alpha + "/" + score.Star3.alpha);
        Console.WriteLine("Saved: gold " + PlayerPrefs.GetInt("Gold") + ", chest opened " + PlayerPrefs.GetInt("Level1.bau1")
            + ", level completed " + PlayerPrefs.GetInt("Level1"));
    }

    /// <summary>
    /// One fixed-width line per stage: the time, the label, gold from GoldCounter.Value beside the
    /// HUD text, life from the player's damage beside the life text, and the chest count.
    /// </summary>
    static void Report(string what)
    {
        Console.WriteLine(string.Format("t={0,5:0.00}s  {1,-42} gold {2,3} (HUD {3,3})  life {4,3} (HUD {5,3})  chests {6}",
            Time.time, what, GoldCounter.Value, goldText.text, player.damage.life, lifeText.text, ChestCounter.instance.chestCount));
    }

    // Holds right until the condition holds (at most 8 seconds).
    static void Walk(Func<bool> until)
    {
        Host.SetAxis("Horizontal", 1);
        // The condition is checked before every step, so a condition that already holds takes no
        // step; after 400 steps the walk stops whether or not it held.
        for (int i = 0; i < 400 && !until(); i++)
        {
            Host.Step();
        }
    }

    /// <summary>
    /// The button is down for one step and up for the next, so its press and its release each fall
    /// in a step of their own.
    /// </summary>
    static void Tap(string button)
    {
        Host.SetButton(button, true);
        Host.Step();
        Host.SetButton(button, false);
        Host.Step();
    }

    static GameObject Obj(string name, float x, float y, Transform parent = null, int layer = 0)
    {
        var go = new GameObject(name);
        // The parent is set before the position, so x and y are world coordinates: the
        // AttackCollider made at (1, 1) under the player at (0, 1) sits 1 unit right of the
        // player's centre.
        go.transform.SetParent(parent);
        go.transform.position = new Vector3(x, y);
        go.layer = layer;
        return go;
    }

    static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.isTrigger = trigger;
        return box;
    }

    static Animator States(GameObject go, params string[] names)
    {
        // Each state is 0.5 s long; in the Animator stub the first state added is the default one.
        var an = go.AddComponent<Animator>();
        foreach (var n in names)
        {
            an.AddState(n, 0.5f);
        }
        return an;
    }

    static T UI<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        // The one-argument SetParent keeps the world position.
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    // A coin placed in the level is a trigger; a dropped one falls on its body and lands on the ground.
    static Coin MakeCoin(GameObject go, float value, bool dropped = false)
    {
        // A placed coin has no body and a trigger box, so it stays where it is put; a dropped one
        // gets a body and a solid box.
        if (dropped)
        {
            go.AddComponent<Rigidbody2D>();
        }
        var coin = go.AddComponent<Coin>();
        coin._collider = Box(go, 0.5f, 0.5f, !dropped);
        coin.Value = value;
        // Bit 9 set, i.e. 512.
        coin.playerLayer = 1 << PlayerLayer;
        coin.HitCounterPopup = Resources.Load<GameObject>("coinPopUp");
        return coin;
    }

    static void BuildLevel(GameObject coinPrefab)
    {
        var audio = Obj("Audio", 0, 0).AddComponent<AudioSingleton>();
        audio.musicChannel = audio.gameObject.AddComponent<AudioSource>();
        var vcam = Obj("CM vcam", 0, 0).AddComponent<Cinemachine.CinemachineVirtualCamera>();
        vcam.gameObject.AddComponent<CinemachineFramingTransposerPlus>();
        Obj("GameManager", 0, 0).AddComponent<GameManager>().Camera = vcam;

        // Centred at 17.5 and 45 wide, the ground spans x -5 to 40 with its top at y 0; a 2-high
        // player centred at y 1 stands on it.
        Box(Obj("Ground", 17.5f, -0.5f, null, GroundLayer), 45, 1);
        // BuildPlayer must run before the camera's Follow line, which reads the player it sets.
        BuildPlayer();
        vcam.Follow = player.transform;

        // Coins on the way: two on the ground and one up high.
        MakeCoin(Obj("Coin", 4.5f, 0.25f), 1);
        // At y 0.25 a 0.5-high coin box rests on the ground's top at 0.
        MakeCoin(Obj("Coin", 5.5f, 0.25f), 1);
        MakeCoin(Obj("Coin", 7.5f, 4.5f), 5);

        // A chest holding three coins, which pop straight up.
        var chestGo = Obj("Chest", 13, 0.5f);
        chestGo.AddComponent<SpriteRenderer>();
        Box(chestGo, 1, 1);
        States(chestGo, "ChestIdle", "ChestBreak");
        var chest = chestGo.AddComponent<Chest>();
        chest.animation.IdleAnimation = "ChestIdle";
        chest.animation.BreakAnimation = "ChestBreak";
        chest.animation.BreakDuration = 0.5f;
        var loot = chest.LotInstantiator = chestGo.GetComponent<LotInstantiator>();
        loot.InstantiationPoint = chestGo.transform;
        // Both velocity bounds have x 0, so each coin flies straight up at 6 to 8.
        loot.MinVelocity = new Vector2(0, 6);
        loot.MaxVelocity = new Vector2(0, 8);
        var gold = new LotInstantiator.Vacancy.CandidateItem { Item = coinPrefab, MinValueRange = 5, MaxValueRange = 11 };
        var vacancy = new LotInstantiator.Vacancy { name = "gold", candidateItem = new[] { gold } };
        // The same vacancy three times gives three coins.
        loot.Vacancies = new[] { vacancy, vacancy, vacancy };

        BuildEnemy();
        BuildHud();
        BuildElevator();
    }

    static void BuildPlayer()
    {
        var go = Obj("Player", 0, 1, null, PlayerLayer);
        go.tag = "Player";
        // Gravity scaled by 5 makes jumps and falls five times as fast as with the default
        // gravity.
        go.AddComponent<Rigidbody2D>().gravityScale = 5;
        go.AddComponent<SpriteRenderer>();
        Box(go, 1, 2);
        var an = States(go, "Idle", "Walk", "Jump", "Fall");
        player = go.AddComponent<CharacterController2D>();
        player.idle.IdleAnimation = "Idle";
        player.walk.WalkAnimation = "Walk";
        player.walk.WalkSpeed = 6;
        player.walk.WalkAceleration = 60;
        player.walk.WalkDeceleration = 60;
        player.walk.GroundLayer = 1 << GroundLayer;
        player.airMove.MotionSpeedOnAir = 6;
        player.airMove.MotionAccelerationOnAir = 60;
        // 1 below the centre, the bottom edge of the 2-high box.
        player.GroundDetectionPoint = new Vector3(0, -1);
        player.jump.Animation = "Jump";
        player.jump.NumberOfJumps = 1;
        player.fall.FallAnimation = "Fall";
        player.input.HorizontalAxis = "Horizontal";
        player.input.VerticalAxis = "Vertical";
        player.input.JumpButton = "Jump";
        player.input.AttackButton = "Fire1";
        player.charge.energyParticles = Obj("Energy", 0, 1, go.transform).AddComponent<ParticleSystem>();

        // The attack move; its animation shows the AttackCollider child while it plays.
        var hit = Obj("AttackCollider", 1, 1, go.transform);
        Box(hit, 1, 1.5f, true);
        hit.AddComponent<AttackCollider>().DamageValue = 10;
        // Starts inactive; the Attack state added next, 0.4 s long like the move, names it as its
        // activates object, so the Animator stub shows it only while that state is current.
        hit.SetActive(false);
        an.AddState("Attack", 0.4f, default, hit);
        var attack = new CharacterController2D.Move { name = "Attack", button = "Fire1", animation = "Attack", duration = 0.4f };
        attack.starter = attack.grounded = attack.notGrounded = true;
        attack.AreaTriggers = new CharacterController2D.Move.TriggerBox[0];
        attack.Forwards = new CharacterController2D.Move.forward[0];
        attack.Instantiate = new DrareTor.PlatformerProject.InstantiateUtility.DelayedInstantiate[0];
        attack.Misc = new CharacterController2D.Move.misc();
        player.moves = new[] { attack };
    }

    static void BuildEnemy()
    {
        var go = Obj("AttackerEnemy", 21, 1, null, EnemyLayer);
        go.AddComponent<SpriteRenderer>();
        Box(go, 1, 2);
        var an = States(go, "EnemyIdle");
        var enemy = go.AddComponent<AttackerEnemy>();
        enemy.idle.IdleAnimation = "EnemyIdle";
        enemy.damage.life = enemy.damage.MaxLife = 10;
        enemy.attack.animation = "EnemyAttack";
        enemy.attack.Duration = 0.5f;
        enemy.attack.TargetLayer = 1 << PlayerLayer;
        enemy.AttackTriggerArea = new Bounds(new Vector3(1.2f, 0), new Vector3(1.5f, 2));
        enemy.TurnBackTriggerArea = new Bounds(new Vector3(-2.5f, 0), new Vector3(3, 2));
        // World x 22 is 1 unit right of the enemy at 21, the same placement as the player's attack
        // box.
        var hit = Obj("EnemyAttackCollider", 22, 1, go.transform);
        Box(hit, 1, 1.5f, true);
        hit.AddComponent<EnemyAIAttackCollider>().DamageValue = 10;
        hit.SetActive(false);
        an.AddState("EnemyAttack", 0.5f, default, hit);
    }

    static void BuildHud()
    {
        var hud = new GameObject("HUD", typeof(RectTransform));
        hud.AddComponent<Canvas>();
        hud.AddComponent<HUD>();
        goldText = UI<Text>("GoldCounter", hud.transform);
        goldText.gameObject.AddComponent<GoldCounter>();
        UI<Text>("GemCounter", hud.transform).gameObject.AddComponent<GemCounter>();
        UI<Text>("PuppyCounter", hud.transform).gameObject.AddComponent<PuppyCounter>();
        UI<Text>("RecordCounter", hud.transform).gameObject.AddComponent<RecordCounter>().text = UI<Text>("Best", hud.transform);

        var life = UI<LifeCounter>("LifeCounter", hud.transform);
        life.lifeBar = life.gameObject.AddComponent<Image>();
        // The same Text is kept in lifeText so Report can print it.
        life.lifebarText = lifeText = UI<Text>("LifeText", life.transform);

        var chests = UI<ChestCounter>("ChestCounter", hud.transform);
        chests.ChestsFound = new[] { UI<Image>("Chest1", chests.transform), UI<Image>("Chest2", chests.transform) };
        chests.slotsCanvas = new[] { UI<Image>("Slot1", chests.transform), UI<Image>("Slot2", chests.transform) };

        var revive = UI<CallablePanel>("RevivePanel", hud.transform);
        revive.UniqueName = "Revive";
        // UI creates every object with a RectTransform, so this cast holds.
        revive.rectTransform = (RectTransform)revive.transform;

        var score = UI<ScorePanel>("ScorePanel", hud.transform);
        score.rectTransform = (RectTransform)score.transform;
        score.TimeLabel = UI<Text>("TimeLabel", score.transform);
        score._TimeCounter = UI<Text>("Time", score.transform);
        score.GoldLabel = UI<Text>("GoldLabel", score.transform);
        score._GoldCounter = UI<Text>("Gold", score.transform);
        score.ChestLabel = UI<Text>("ChestLabel", score.transform);
        score._ChestCounter = UI<Text>("Chests", score.transform);
        score.BabyDogLabel = UI<Text>("PuppyLabel", score.transform);
        score._BabyDogCounter = UI<Text>("Puppies", score.transform);
        score.Star1 = UI<CanvasGroup>("Star1", score.transform);
        score.Star2 = UI<CanvasGroup>("Star2", score.transform);
        score.Star3 = UI<CanvasGroup>("Star3", score.transform);
    }

    static void BuildElevator()
    {
        var go = Obj("ExitElevator", 30, 1.5f);
        // A 3 by 3 trigger at (30, 1.5) spans x 28.5 to 31.5 and y 0 to 3, standing on the ground.
        Box(go, 3, 3, true);
        var elevator = go.AddComponent<Elevator>();
        elevator.type = Elevator.elevatorType.Exit;
        elevator.animator = States(go, "Idle", "GoingUp", "Waiting", "GoingDown");
        elevator.Iddle = "Idle";
        elevator.GoingUp = "GoingUp";
        elevator.waitingPlayer = "Waiting";
        elevator.GoingDown = "GoingDown";
        elevator.GoingUpDuration = elevator.GoingDownDuration = 0.5f;
        elevator.PlayerLayer = 1 << PlayerLayer;
        elevator.EntryCollider = Box(Obj("Entry", 30, 1, go.transform), 1, 2, true);
        elevator.playerGrabPosition = Obj("GrabPosition", 30, 1.2f, go.transform).transform;
    }
}
