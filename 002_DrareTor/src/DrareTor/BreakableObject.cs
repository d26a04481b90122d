/*
 * A damageable prop that picks one of its visual variants at start and may remove itself by
 * chance. It breaks once its life is used up: it swaps to the broken sprite, plays the variant's
 * sound and shows its shard burst. It also drops loot for the attacking character through
 * LotInstantiator and, when a Puppy is assigned, activates it with the cage's BabyDogID.
 */
using System;
using UnityEngine;
using DrareTor;

namespace DrareTor
{
    [RequireComponent(typeof(PolygonCollider2D))]
    [RequireComponent(typeof(LotInstantiator))]

    public class BreakableObject : DamageTaker
    {
        [Serializable]
        public class RandomVisual
        {
            public Sprite IdleSprite;
            public Sprite BreakedSprite;
            public GameObject BurstOfShards; // GameObject com prefab o filho destroçado
            public Vector3 BurstPosition;

            [Range(0f, 1f)]
            public float SfxVolume = 1;

            public AudioClip[] Sfx;
        }

        public RandomVisual[] randomVisual;
        [ReadOnlyInPlayMode]
        public int RandomIndex;
        [ReadOnlyInPlayMode]
        public SpriteRenderer spriteRenderer;
        [ReadOnlyInPlayMode]
        public PolygonCollider2D collider;
        [ReadOnlyInPlayMode]
        public Animator animator;

        [Range(0f, 100f)]
        public float probabilityOfAppearing = 100f;

        /// <summary>
        /// Frame of the last accepted hit, so several hits arriving in the same frame count only
        /// once.
        /// </summary>
        private int LastFrameCollided;

        [ReadOnlyInPlayMode]
        public bool Broke;
        public float life = 10f;

        [GetComponentHere(false)]
        public LotInstantiator LotInstantiator;

        public Puppy PuppyInstantiator;
        [GetComponentHere(false)]
        public PuppyCage puppyCage;

        private void Start()
        {
            if (randomVisual.Length == 0)
            {
                Debug.LogError("A breakable object is without visual");
            }

            // The roll is in 0–100, so with probabilityOfAppearing 30 about 70% of objects are
            // removed. Destroy takes effect later, so the rest of Start still runs.
            if (UnityEngine.Random.Range(0f, 100f) > probabilityOfAppearing)
            {
                Destroy(gameObject);
            }

            animator = GetComponent<Animator>();
            spriteRenderer = GetComponent<SpriteRenderer>();
            // The integer Range excludes its upper bound, so the index always fits a non-empty
            // array.
            RandomIndex = UnityEngine.Random.Range(0, randomVisual.Length);
            spriteRenderer.sprite = randomVisual[RandomIndex].IdleSprite;
            collider = GetComponent<PolygonCollider2D>();
            // The collider shape is taken from the chosen sprite's mesh vertices.
            collider.points = spriteRenderer.sprite.vertices;
        }

        public override void TakeDamage(EnemyAIAttackCollider Agressor, bool agressorOnRight)
        {
            if (Broke || LastFrameCollided == Time.frameCount)
            {
                return;
            }
            LastFrameCollided = Time.frameCount;

            // Example: life 10 with DamageValue 4 breaks on the third accepted hit (10, 6, 2, -2).
            life -= Agressor.DamageValue;

            if (life <= 0)
            {
                this.collider.enabled = false;
                this.animator.enabled = false;
                Broke = true;
                life -= Agressor.DamageValue;
                spriteRenderer.sprite = randomVisual[RandomIndex].BreakedSprite;
                AudioSingleton.instance.PlaySFX(randomVisual[RandomIndex].Sfx, transform.position, randomVisual[RandomIndex].SfxVolume);
                randomVisual[RandomIndex].BurstOfShards.SetActive(true);

                if (LotInstantiator != null)
                {
                    // Loot assumes the aggressor also carries an AttackCollider, whose Character
                    // receives the drops.
                    AttackCollider attCol = Agressor.GetComponent<AttackCollider>();
                    LotInstantiator.InstantiateRandomLots(attCol.Character);
                }

                AfterBreak();
            }
        }

        /// <summary>
        /// Runs once, right after the object breaks. Subclasses can override it for extra effects.
        /// </summary>
        public virtual void AfterBreak()
        {
           if(PuppyInstantiator != null)
            {
                PuppyInstantiator.BabyDogID = puppyCage.BabyDogID;
                PuppyInstantiator.transform.gameObject.SetActive(true);
            }
        }
    }
}
