/*
 * Builds test fixtures for pickups, HUD counters, the score panel, breakable crates and chests.
 * Each builder creates GameObjects, then adds and wires the components a scene would otherwise set
 * in the inspector. Item, Counter, Icons and Lot are building blocks that Hud, Breakable and Chest
 * reuse. UI creates objects with a RectTransform and parents them, so HUD children sit under their
 * canvas or counter. Counter fills public Text, Image and CanvasGroup fields by reflection, so no
 * counter type needs its own builder code. Complete and Hit build nothing: they drive the running
 * game through Host steps.
 */
using System.Collections.Generic;
using System.Linq;
using DrareTor;
using UnityEngine;
using UnityEngine.UI;

namespace Tests
{
    public static partial class Stage
    {
        // A pickup: a 1x1 trigger on a body, that the player collects, with a sound.
        public static T Item<T>(Vector3 position, float value, GameObject go = null) where T : Item
        {
            // When a GameObject is passed in, the pickup is built on it and position is not used;
            // Breakable relies on this to put the puppy on a child of the crate.
            go = go ?? Object(typeof(T).Name, position);
            var item = go.AddComponent<T>();
            item._collider = go.AddComponent<BoxCollider2D>();
            item._collider.isTrigger = true;
            go.AddComponent<Rigidbody2D>();
            // playerLayer is a bit mask, not a layer index: a layer index of 8, for example, gives
            // 1 << 8 = 256, so only colliders on that one layer match.
            item.playerLayer = 1 << PlayerLayer;
            item.Value = value;
            item.Sfx = new AudioClip(typeof(T).Name, 1);
            return item;
        }

        public static GameObject Popup(string name) =>
            Host.Prefab(name, p => Object("Text", Vector3.zero, p.transform).AddComponent<Text>());

        public static GameObject UI(string name, Component parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            // parent may be null, and then SetParent(null) leaves the new object at the scene
            // root.
            go.transform.SetParent(parent?.transform);
            return go;
        }

        // A HUD element on its Text; the Text, Image and CanvasGroup fields the inspector sets get children.
        public static T Counter<T>(Component parent) where T : Component
        {
            var go = UI(typeof(T).Name, parent);
            // The Text is added before T, so it is already on the object when T is added and T's
            // Awake runs.
            go.AddComponent<Text>();
            var counter = go.AddComponent<T>();
            // GetFields with no binding flags returns only public fields, so private serialized
            // fields of T are left unset here.
            foreach (var f in typeof(T).GetFields())
            {
                if (f.FieldType == typeof(Text) || f.FieldType == typeof(Image) || f.FieldType == typeof(CanvasGroup))
                {
                    // Each child is named after its field and parented to the counter, so a test
                    // can find it by that field name.
                    f.SetValue(counter, UI(f.Name, counter).AddComponent(f.FieldType));
                }
            }
            return counter;
        }

        /// <summary>
        /// Gives count Images, each on its own "Icon" child of parent; a count of 0 gives an empty
        /// array.
        /// </summary>
        static Image[] Icons(int count, Component parent) =>
            Enumerable.Range(0, count).Select(i => UI("Icon", parent).AddComponent<Image>()).ToArray();

        // The level's canvas: its counters and the score panel.
        public static ScorePanel Hud()
        {
            var canvas = Object("Canvas", Vector3.zero).AddComponent<Canvas>();
            Counter<GoldCounter>(canvas);
            Counter<GemCounter>(canvas);
            Counter<RecordCounter>(canvas);
            Counter<Timer>(canvas);
            Counter<LifeCounter>(canvas);
            Counter<ManaCounter>(canvas);
            var chests = Counter<ChestCounter>(canvas);
            // ChestCounter gets two icons for each of its arrays and PuppyCounter gets three, and
            // every array has its own separate children.
            chests.ChestsFound = Icons(2, chests);
            chests.slotsCanvas = Icons(2, chests);
            var puppies = Counter<PuppyCounter>(canvas);
            puppies.PuppyIcons = Icons(3, puppies);
            puppies.PuppyEmptyIcons = Icons(3, puppies);
            var panel = Counter<ScorePanel>(canvas);
            // The cast cannot fail, because UI created the panel's object with a RectTransform.
            panel.rectTransform = (RectTransform)panel.transform;
            return panel;
        }

        // Finishes the level the way the exit elevator does, and waits until the panel has saved.
        public static void Complete()
        {
            global::ScorePanel.instance.CallPanel();
            // The two seconds are a fixed wait; nothing here checks the panel's state before
            // returning.
            Host.StepSeconds(2);
        }

        // The player's hitbox shown on the target for a frame (as "Attack" shows it), and a frame to leave.
        public static void Hit(CharacterController2D player, Component target, params string[] flags)
        {
            // Passing true lets this find the hitbox while its object is inactive; SetActive below
            // then switches it on.
            var hit = player.GetComponentInChildren<AttackCollider>(true);
            // Flags are appended to the hitbox's list, so flags from an earlier Hit on the same
            // player are still there.
            hit.flags.AddRange(flags);
            hit.transform.position = target.transform.position;
            hit.gameObject.SetActive(true);
            Host.Step(2);
        }

        /// <summary>
        /// The sprite spans a blank texture 100 wide and height high, with its pivot at the centre,
        /// so sprites built here differ only in height.
        /// </summary>
        public static Sprite Sprite(int height) =>
            UnityEngine.Sprite.Create(new Texture2D(100, height, TextureFormat.RGBA32, false), new Rect(0, 0, 100, height), new Vector2(0.5f, 0.5f));

        // The object's loot roll: one vacancy that always drops the loot prefab.
        static LotInstantiator Lot(GameObject go, GameObject loot)
        {
            var lot = go.GetComponent<LotInstantiator>();
            lot.InstantiationPoint = go.transform;
            // One vacancy with a single candidate, so the roll has only one possible result.
            lot.Vacancies = new[] { new LotInstantiator.Vacancy { candidateItem = new[] { new LotInstantiator.Vacancy.CandidateItem { Item = loot } } } };
            return lot;
        }

        // A crate with two looks, its loot, and a cage whose puppy waits inactive inside.
        public static BreakableObject Breakable(Vector3 position, GameObject loot)
        {
            var go = Object("Crate", position);
            go.AddComponent<SpriteRenderer>();
            Animator(go, "Puppy1");
            var crate = go.AddComponent<BreakableObject>();
            crate.LotInstantiator = Lot(go, loot);
            var burst = Object("Shards", position, go.transform).AddComponent<ExplodeShards>();
            burst.explodeOnEnable = true;
            burst.MinVelocity = new Vector2(-5, 5);
            burst.MaxVelocity = new Vector2(5, 10);
            burst.Shards = new List<Rigidbody2D> { Object("Shard", position, burst.transform).AddComponent<Rigidbody2D>() };
            burst.Shards[0].bodyType = RigidbodyType2D.Kinematic;
            burst.gameObject.SetActive(false);
            // Idle heights of 100 and 200 let a test tell which random look was picked, since both
            // break to the same 50-high sprite and share one inactive burst object.
            crate.randomVisual = new[] { 100, 200 }.Select(h => new BreakableObject.RandomVisual
            {
                IdleSprite = Sprite(h), BreakedSprite = Sprite(50), BurstOfShards = burst.gameObject, Sfx = new[] { new AudioClip("Break", 1) },
            }).ToArray();
            crate.puppyCage = go.AddComponent<PuppyCage>();
            crate.puppyCage.AnimationPuppy1 = "Puppy1";
            // The puppy is built on a child of the crate at the crate's position, so Item does not
            // make a new root object.
            var puppy = Item<Puppy>(position, 1, Object("Puppy", position, go.transform));
            // Item makes every pickup a trigger; the caged puppy's collider is switched back to
            // solid.
            puppy._collider.isTrigger = false;
            Animator(puppy.gameObject, "Free");
            puppy.Animation_CageFree_Gordim = "Free";
            puppy.gameObject.SetActive(false);
            crate.PuppyInstantiator = puppy;
            return crate;
        }

        // A chest with 15 life that drops its loot and floats the special prefab 2 units above itself.
        public static Chest Chest(Vector3 position, GameObject loot, GameObject special)
        {
            var go = Object("Chest", position);
            go.AddComponent<BoxCollider2D>();
            Animator(go, "ChestIdle", "ChestBreak");
            var chest = go.AddComponent<Chest>();
            chest.life = 15;
            chest.DelayToInstantiate = 0.3f;
            chest.animation = new Chest.RandomVisual { IdleAnimation = "ChestIdle", BreakAnimation = "ChestBreak", Sfx = new[] { new AudioClip("ChestSfx", 1) } };
            chest.LotInstantiator = Lot(go, loot);
            // Both the loot point and the special item start from the chest's own transform; a
            // chest at (3, 0) floats its special item toward (3, 2).
            chest.specialItem = new Chest.SpecialItem
            {
                SpecialItemPrefab = special, PositionToInstantiate = go.transform, PositionToFlutuate = Object("Float", position + Vector3.up * 2, go.transform).transform,
            };
            return chest;
        }
    }
}
