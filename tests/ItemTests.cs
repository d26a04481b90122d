/*
 * Covers pickups, loot drops, breakables, effects and HUD counters in a reloadable scene. Scene
 * builds audio, a manager, a ground 40 wide, the player at the origin and the HUD, then runs any
 * extra setup. Level registers that builder as "Level", loads it and returns the player. Touch
 * then moves items onto the player one step at a time, and Prefab makes item prefabs with a set
 * value. Persistence is checked through PlayerPrefs after Stage.Complete and by loading "Level"
 * again to see what the next visit keeps.
 */
using System;
using DrareTor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class ItemTests : WorldTest
    {
        /// <summary>
        /// A deferred builder is returned so the same setup runs on every load of each scene it is
        /// registered for. extra runs last, after the player and HUD exist, so it can use their
        /// instances.
        /// </summary>
        static Action Scene(Action extra = null)
        {
            return () =>
            {
                Stage.Audio();
                Stage.Manager();
                Stage.Box("Ground", new Vector3(0, -1.5f), new Vector2(40, 1));
                Stage.Player(Vector3.zero);
                Stage.Hud();
                extra?.Invoke();
            };
        }

        // Loads the scene "Level"; loading it again is a later visit.
        static CharacterController2D Level(Action extra = null)
        {
            Host.RegisterScene("Level", Scene(extra));
            Host.LoadScene("Level");
            Host.Step();
            return Find<CharacterController2D>();
        }

        /// <summary>
        /// Each item gets its own step, so pickups resolve one per frame in argument order.
        /// </summary>
        static void Touch(CharacterController2D player, params Component[] items)
        {
            foreach (var item in items)
            {
                item.transform.position = player.transform.position;
                Host.Step();
            }
        }

        /// <summary>
        /// The prefab's setup callback adds an item of type T with the given value at the origin.
        /// </summary>
        static GameObject Prefab<T>(string name, float value) where T : Item
        {
            return Host.Prefab(name, p => Stage.Item<T>(Vector3.zero, value, p));
        }

        static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        /// <summary>
        /// This reads the first TextPopUp found, so it assumes only one popup shows the text being
        /// checked.
        /// </summary>
        static string PopupText() => Find<TextPopUp>().GetComponentInChildren<Text>().text;

        [Fact]
        public void CoinAddsItsValueToGoldWithAPopupAndPooledCopiesArePickedAgain()
        {
            var player = Level();
            var prefab = Prefab<Coin>("Coin", 5);
            prefab.GetComponent<Coin>().HitCounterPopup = Stage.Popup("CoinPopup");
            // Dropped on the player it waits for its delay; the pool reuses the picked copy.
            var coin = UniversalObjectPooling.PooledInstantiate(prefab, player.transform.position, Quaternion.identity);
            Host.StepSeconds(0.6f);
            // Gold is still 0 after 0.6 s of overlap from the spawn, so the coin is picked only
            // once it is moved away and touched again.
            Assert.Equal(0, GoldCounter.Value);
            coin.transform.position = new Vector3(3, 0);
            Host.Step();
            Touch(player, coin.transform);
            Assert.Equal(5, GoldCounter.Value);
            Assert.Equal("+5", PopupText());
            // Assert.Same shows the pool hands back the very coin that was just picked.
            Assert.Same(coin, UniversalObjectPooling.PooledInstantiate(prefab, new Vector3(3, 0), Quaternion.identity));
            // The wait lets the reused coin's pickup delay pass again, so the second touch brings
            // gold to 10.
            Host.StepSeconds(0.6f);
            Touch(player, coin.transform);
            Assert.Equal(10, GoldCounter.Value);
        }

        [Fact]
        public void GemCountsKeyUnlocksAndPotionsRefillClamped()
        {
            var player = Level();
            Stage.Popup("GemCounterPopUp");
            var door = Stage.Object("Door", new Vector3(10, 0)).AddComponent<Door>();
            door.locked = true;
            door.animator = Stage.Animator(door.gameObject);
            // A gem worth 2.7 is counted as 2, in both the counter and the popup, so the fraction
            // is dropped rather than rounded up.
            var gem = Stage.Item<Gem>(new Vector3(3, 0), 2.7f);
            var key = Stage.Item<Key>(new Vector3(5, 0), 0);
            // The key calls the door's UnlockTheDoor by name when picked.
            key.CallMethodWhenItIsPickedUp = new[] { new CallFunction { Target = door, Method = "UnlockTheDoor" } };
            var health = Stage.Item<HealthPotion>(new Vector3(7, 0), 30);
            var mana = Stage.Item<ManaPotion>(new Vector3(9, 0), 10);
            mana.layer = 1 << Stage.PlayerLayer;
            // Life 90 plus a potion of 30 is expected to end at 100. Mana 15 plus 10 is expected
            // to end at 20, so both refills are clamped.
            player.damage.life = 90;
            player.mana._Mana = 15;
            // Waiting 0.6 s lets the items' pickup delay pass before they are touched.
            Host.StepSeconds(0.6f);
            Touch(player, gem, key, health, mana);
            Assert.Equal("2", GemCounter.Instance.GetComponent<Text>().text);
            Assert.Equal("+2", PopupText());
            Assert.False(door.locked);
            Assert.Equal(100, player.damage.life);
            Assert.Equal(20, player.mana._Mana);
            Assert.True(mana == null);
            // Four sounds play, one for each of the four pickups.
            Assert.Equal(4, AudioSingleton.instance.sfxChannel.Played.Count);
        }

        [Fact]
        public void FreedPuppyFillsAnIconIsSavedOnCompletionAndItsCageIsGoneNextVisit()
        {
            // The crate is built inside the scene, so it is rebuilt on every visit unless saved
            // progress removes it.
            var player = Level(() => Stage.Breakable(new Vector3(3, 0), Prefab<Coin>("Coin", 1)));
            var crate = Find<BreakableObject>();
            Stage.Hit(player, crate);
            Host.StepSeconds(0.6f);
            Touch(player, crate.PuppyInstantiator);
            var counter = PuppyCounter.Instance;
            Assert.True(counter.PuppyIcons[0].enabled && !counter.PuppyIcons[1].enabled);
            Assert.Equal("1/3", counter.GetComponent<Text>().text);
            // The freed puppy is not saved until the level is completed.
            Assert.False(PlayerPrefs.HasKey("Level.babyDog1"));
            Stage.Complete();
            Assert.Equal(1, PlayerPrefs.GetInt("Level.babyDog1"));
            Assert.Equal(1, PlayerPrefs.GetInt("PuppyFreeCount"));
            // On the next visit the saved puppy removes its crate, and the counter starts at 1.
            Host.LoadScene("Level");
            Host.Step();
            Assert.Null(Find<BreakableObject>());
            Assert.Equal(1, PuppyCounter.Instance.Value);
        }

        // A candidate at 50% worth 3, with a life window (up to 50) or a mana window (up to 10).
        static LotInstantiator.Vacancy.CandidateItem Candidate(GameObject item, bool life = false, bool mana = false) =>
            new LotInstantiator.Vacancy.CandidateItem
            {
                Item = item, Probability = 50, MinValueRange = 3, MaxValueRange = 4, RelativeToLife = life, MaxLifeRange = 50,
                RelativeToMana = mana, MaxManaRange = 10,
            };

        [Fact]
        public void LootDropsOneCandidatePerVacancyAndDivisibleCoinSplitsIntoCoins()
        {
            var player = Level();
            // Both multipliers are 2, so a candidate worth 3 comes out as 6. The potion's value
            // shows this, and so does the split into six coins of value 1.
            GameManager.instance.LuckyMultiplier = 2;
            GameManager.instance.GoldMultiplier = 2;
            player.mana._Mana = 5;
            var coin = Prefab<Coin>("Coin", 1);
            var divisible = Host.Prefab("Divisible", p => p.AddComponent<DivisibleCoin>().cointTypes =
                new[] { new DivisibleCoin.coinType { Value = 1, Prefab = coin.GetComponent<Coin>() } });
            var mana = Prefab<ManaPotion>("Mana", 5);
            var lot = Stage.Object("Lot", new Vector3(5, 0)).AddComponent<LotInstantiator>();
            lot.InstantiationPoint = lot.transform;
            // Equal minimum and maximum velocities make the launch velocity exactly (2, 8).
            lot.MinVelocity = lot.MaxVelocity = new Vector2(2, 8);
            lot.Vacancies = new[]
            {
                new LotInstantiator.Vacancy { candidateItem = new[] { Candidate(mana, life: true), Candidate(divisible), Candidate(mana) } },
                new LotInstantiator.Vacancy { candidateItem = new[] { Candidate(mana, mana: true) } },
            };
            lot.InstantiateRandomLots(player);
            // Find returns a single potion, and the second round below leaves the count at one, so
            // this round dropped exactly one potion besides the divisible coin.
            var potion = Find<ManaPotion>();
            Assert.Equal(6, potion.Value);
            Assert.Equal(new Vector2(2, 8), potion.GetComponent<Rigidbody2D>().velocity);
            // One step lets the divisible coin replace itself with coins.
            Host.Step();
            Assert.Null(Find<DivisibleCoin>());
            Assert.Equal(6, Object.FindObjectsOfType<Coin>().Length);

            // With LuckyMultiplier 0 a second round drops nothing, so still only one potion
            // exists.
            GameManager.instance.LuckyMultiplier = 0;
            lot.InstantiateRandomLots(player);
            Assert.Single(Object.FindObjectsOfType<ManaPotion>());
        }

        [Fact]
        public void HitsBreakTheChestWhichIsSavedOnCompletionAndGoneNextVisit()
        {
            var gem = Prefab<Gem>("Special", 1);
            var player = Level(() => Stage.Chest(new Vector3(4, 0), Prefab<Coin>("Coin", 1), gem));
            var chest = Find<Chest>();
            // One hit does not break the chest; the second breaks it, disables its collider,
            // starts ChestBreak and drops a coin at once.
            Stage.Hit(player, chest);
            Assert.False(chest.Broke);
            Stage.Hit(player, chest);
            Assert.True(chest.Broke && !chest.collider.enabled);
            Assert.True(chest.animator.GetCurrentAnimatorStateInfo(0).IsName("ChestBreak"));
            Assert.NotNull(Find<Coin>());
            // No sound plays at the break itself. ChestSfx plays within the next second, by which
            // point the special gem sits about 2 units above the chest.
            Assert.Empty(AudioSingleton.instance.sfxChannel.Played);
            Host.StepSeconds(1);
            Assert.Equal("ChestSfx", AudioSingleton.instance.sfxChannel.Played[0].name);
            Assert.True(Vector3.Distance(Find<Gem>().transform.position, new Vector3(4, 2)) < 0.5f);
            Assert.True(ChestCounter.instance.ChestsFound[0].enabled);
            Stage.Complete();
            // Completion saves the chest, so the next visit has no chest and a chest count of 1.
            Assert.Equal(1, PlayerPrefs.GetInt("Level.bau1"));
            Host.LoadScene("Level");
            Host.Step();
            Assert.Null(Find<Chest>());
            Assert.Equal(1, ChestCounter.instance.chestCount);
        }

        [Fact]
        public void BreakableObjectTakesARandomLookAndBreaksIntoShardsLootAndItsPuppy()
        {
            var coin = Prefab<Coin>("Coin", 1);
            var player = Level(() =>
            {
                foreach (var x in new[] { 3, 5, 7, 9 })
                {
                    Stage.Breakable(new Vector3(x, 0), coin);
                }
                // probabilityOfAppearing 0 keeps the fifth crate out, which leaves four.
                Stage.Breakable(new Vector3(-3, 0), coin).probabilityOfAppearing = 0;
            });
            var crates = Object.FindObjectsOfType<BreakableObject>();
            Assert.Equal(4, crates.Length);
            // Both look indices appear among the four crates.
            Assert.Contains(crates, c => c.RandomIndex == 0);
            Assert.Contains(crates, c => c.RandomIndex == 1);
            var crate = crates[0];
            var look = crate.randomVisual[crate.RandomIndex];
            Assert.Same(look.IdleSprite, crate.spriteRenderer.sprite);
            // The collider outline is taken from the chosen look's idle sprite vertices.
            Assert.Equal(look.IdleSprite.vertices, crate.collider.points);
            Stage.Hit(player, crate);
            // Breaking swaps to the broken sprite, disables collider and animator, plays the
            // look's first sound and bursts the shards.
            Assert.Same(look.BreakedSprite, crate.spriteRenderer.sprite);
            Assert.False(crate.collider.enabled || crate.animator.enabled);
            Assert.Same(look.Sfx[0], AudioSingleton.instance.sfxChannel.Played[0]);
            var shard = look.BurstOfShards.GetComponent<ExplodeShards>().Shards[0];
            // Shards are unparented, made dynamic and launched upward faster than 4.
            Assert.True(shard.transform.parent == null && shard.bodyType == RigidbodyType2D.Dynamic && shard.velocity.y > 4);
            Assert.NotNull(Find<Coin>());
            Assert.True(crate.PuppyInstantiator.gameObject.activeInHierarchy);
        }

        static Rigidbody2D Body(Vector3 position, float mass)
        {
            // A unit box with a Rigidbody2D of the given mass, used as a pushed rock or a weight
            // on the floor.
            var rb = Stage.Box("Body", position, Vector2.one, 0).gameObject.AddComponent<Rigidbody2D>();
            rb.mass = mass;
            return rb;
        }

        [Fact]
        public void WallBreaksOnlyOnATntHitAndGroundBreaksUnderHeavyBodies()
        {
            var player = Level(() =>
            {
                Stage.Box("Wall", new Vector3(4, 0.5f), new Vector2(1, 3)).gameObject.AddComponent<Explodable>().gameObject.AddComponent<BreakableWall>();
                Stage.Box("Floor", new Vector3(10, 3), new Vector2(4, 1)).gameObject.AddComponent<Explodable>().gameObject.AddComponent<BreakableGround>();
                Stage.Object("Explosion", Vector3.zero).AddComponent<ExplosionForce>();
            });
            var wall = Find<BreakableWall>();
            var rock = Body(new Vector3(5.5f, -0.5f), 1);
            Stage.Hit(player, wall);
            // A plain hit leaves the wall; only a "TNT" hit destroys it. The explosion then pushes
            // the rock to its right in +x.
            Assert.True(wall != null);
            Stage.Hit(player, wall, "TNT");
            Assert.True(wall == null);
            Assert.True(rock.velocity.x > 0);

            var floor = Find<BreakableGround>();
            Body(new Vector3(9, 4), 1);
            // A mass-1 body left on the floor for 2 s does not break it. Adding a mass-10 body
            // breaks it within 3 s.
            Host.StepSeconds(2);
            Assert.True(floor != null);
            Body(new Vector3(11, 4), 10);
            Host.StepSeconds(3);
            Assert.True(floor == null);
        }

        [Fact]
        public void EffectsPoolOrRemoveThemselvesWithASoundAndDestroyedObjectsExplode()
        {
            Host.Build(() => Stage.Audio());
            var puff = Host.Prefab("Puff", p =>
            {
                var d = p.AddComponent<DestroyParticle>();
                d.SecondsToDestroy = 0.5f;
                d.sfxDestroy = new AudioClip("Puff", 1);
            });
            // The pooled copy outlives its 0.5 s lifetime by 0.6 s and is handed back by the next
            // PooledInstantiate. After that it is left inactive rather than destroyed.
            var copy = UniversalObjectPooling.PooledInstantiate(puff);
            Host.StepSeconds(0.6f);
            Assert.Same(copy, UniversalObjectPooling.PooledInstantiate(puff));
            Host.StepSeconds(0.6f);
            Assert.False(copy.activeSelf);
            // With Pooling off a plain instance is destroyed. The three expiries account for three
            // sounds.
            puff.GetComponent<DestroyParticle>().Pooling = false;
            var once = Object.Instantiate(puff);
            Host.StepSeconds(0.6f);
            Assert.True(once == null);
            Assert.Equal(3, AudioSingleton.instance.sfxChannel.Played.Count);

            var bomb = Stage.Object("Bomb", new Vector3(2, 0)).AddComponent<ExplodeOnDestroy>();
            bomb.explosionPrefab = Host.Prefab("Boom");
            bomb.offset = Vector3.up;
            Object.Destroy(bomb.gameObject);
            // Unity destroys objects at the end of the frame, so a step is needed before the
            // explosion exists; it spawns at the bomb position plus the offset.
            Host.Step();
            Assert.Equal(new Vector3(2, 1), GameObject.Find("Boom(Clone)").transform.position);
        }

        [Fact]
        public void HudBarsEaseCountersLoadShowAndSaveTimerCountsAndRecordKeepsTheBestTimePerScene()
        {
            // Gold 40 and Gem 3 are stored beforehand so the counters show them on load.
            PlayerPrefs.SetInt("Gold", 40);
            PlayerPrefs.SetInt("Gem", 3);
            Host.RegisterScene("Other", Scene());
            var player = Level(() => GoldCounter.instance.Add(0));
            var gold = GoldCounter.instance.GetComponent<Text>();
            Assert.Equal("40", gold.text);
            Assert.Equal("3", GemCounter.Instance.GetComponent<Text>().text);
            player.damage.life = 50;
            player.mana._Mana = 5;
            GoldCounter.instance.Add(10);
            GemCounter.Instance.Add(2);
            for (int i = 0; i < 3; i++)
            {
                ChestCounter.instance.Add();
            }
            PuppyCounter.Instance.Add(1);
            Host.Step();
            var life = Find<LifeCounter>();
            // Gold eases toward its new total: one step after adding 10 it reads 41, and after 2 s
            // it reads 50. The life bar likewise sits partway down toward half.
            Assert.Equal("41", gold.text);
            Assert.InRange(life.lifeBar.fillAmount, 0.6f, 0.99f);
            Host.StepSeconds(2);
            Assert.Equal("50", gold.text);
            Assert.Equal("50", life.lifebarText.text);
            Assert.Equal("5", Find<ManaCounter>().manaBarText.text);
            Assert.Equal("2", Find<Timer>().timer.text);
            Assert.All(ChestCounter.instance.ChestsFound, c => Assert.True(c.enabled && c.color.a == 1));
            Assert.All(ChestCounter.instance.slotsCanvas, c => Assert.Equal(0, c.color.a));
            var puppies = PuppyCounter.Instance;
            Assert.True(puppies.PuppyIcons[0].color.a == 1 && !puppies.PuppyEmptyIcons[0].enabled && !puppies.PuppyIcons[1].enabled);
            // DiscardGains drops the unsaved 10, so the value returns to the loaded 40.
            GoldCounter.DiscardGains();
            Assert.Equal(40, GoldCounter.Value);
            GoldCounter.instance.Add(5);
            Func<string> best = () => RecordCounter.instance.text.text;
            Assert.Equal("", best());
            Stage.Complete();
            // Completion saves gold 40 + 5 = 45 and gems 3 + 2 = 5, and records the level time as
            // the best.
            Assert.Equal(45, PlayerPrefs.GetInt("Gold"));
            Assert.Equal(5, PlayerPrefs.GetInt("Gem"));
            Assert.Equal("Best: 00:02.02", best());
            GemCounter.Instance.Subtract(1);
            // Subtracting then calling SalvarValueNoRegistro stores 4 without a completion.
            GemCounter.Instance.SalvarValueNoRegistro();
            Assert.Equal(4, PlayerPrefs.GetInt("Gem"));
            Stage.Complete();
            // A later and slower completion keeps the earlier best time.
            Assert.Equal("Best: 00:02.02", best());
            Host.LoadScene("Level");
            Host.StepSeconds(1);
            Assert.Equal("Best: 00:02.02", best());
            Stage.Complete();
            // After a reload and about a second of play, the faster finish replaces the record.
            Assert.Equal("Best: 00:00.98", best());
            Host.LoadScene("Other");
            Host.Step();
            // The record is per scene, so "Other" shows none.
            Assert.Equal("", best());
            GoldCounter.instance.Add(100);
            // Gold added after the last save is not written on quit, so 45 remains.
            Host.Quit();
            Assert.Equal(45, PlayerPrefs.GetInt("Gold"));
        }
    }
}
