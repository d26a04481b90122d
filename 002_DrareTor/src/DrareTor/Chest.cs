/*
 * Breakable chest that takes damage at most once per frame; on reaching zero life it plays its
 * break animation, plays a sound after a delay, spawns random loot for the attacking character,
 * reveals an optional floating special item and counts itself found. Each chest gets a sequential
 * ID in Start, and when the level completes a key built from the scene name and that ID is set to
 * 1; a chest whose key is already set counts itself and destroys itself on load.
 */
using UnityEngine;
using System.Collections;
using DrareTor;

namespace DrareTor
{

    [RequireComponent(typeof(LotInstantiator))]
    public class Chest : DamageTaker
    {
        public float DelayToInstantiate;
        public RandomVisual animation;
        [ReadOnlyInPlayMode]
        public SpriteRenderer spriteRenderer;
        [ReadOnlyInPlayMode]
        public Collider2D collider;
        [ReadOnlyInPlayMode]
        public Animator animator;
        int LastFrameCollided;
        [ReadOnlyInPlayMode]
        public bool Broke;
        [GetComponentHere]
        public LotInstantiator LotInstantiator;
        static int BauCount;
        [ReadOnlyInPlayMode]
        public int BauID;

        public SpecialItem specialItem;

        [System.Serializable]
        public class RandomVisual
        {
            [AnimatorStatesDropdown]
            public string IdleAnimation;
            [AnimatorStatesDropdown]
            public string BreakAnimation;
            [AnimatorGetStateLength("BreakAnimation")]
            public float BreakDuration;
            public AudioClip[] Sfx;
            [Range(0, 1)]
            public float SfxVolume = 1;
        }

        [System.Serializable]
        public class SpecialItem
        {
            public GameObject SpecialItemPrefab;
            public Transform PositionToFlutuate;
            public Transform PositionToInstantiate;
            public float FlutuateLerpSpeed = 1;
            public float FlutuateDistance = 1;
        }


        public float life = 10;
        // Use this for initialization
        void Awake()
        {
            // Every chest zeroes the shared counter here; chests loaded together finish Awake
            // before any Start, so Start then numbers them 1, 2, 3 in Start order.
            BauCount = 0;
        }
        void Start()
        {
            BauCount++;
            BauID = BauCount;
            animator = GetComponent<Animator>();
            spriteRenderer = GetComponent<SpriteRenderer>();
            animator.CrossFade(animation.IdleAnimation, 0);
            collider = GetComponent<Collider2D>();

            CasoOItemJaTiverSidoPegoDestruirEsteBau();
        }

        void CasoOItemJaTiverSidoPegoDestruirEsteBau()
        {
            // Key example: scene "Level1" and BauID 2 give "Level1.bau2"; a stored value above 0
            // means this chest was broken in a completed level.
            string id = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ".bau" + BauID;
            if (PlayerPrefs.HasKey(id))
            {
                if (PlayerPrefs.GetInt(id) > 0)
                {
                    ChestCounter.instance.Add();
                    Destroy(gameObject);
                }
            }
        }

        public override void TakeDamage(EnemyAIAttackCollider Agressor, bool agressorOnRight)
        {
            // Several attack colliders hitting in one frame deal damage only once, and a broken
            // chest ignores further hits.
            if (Broke || LastFrameCollided == Time.frameCount) return;
            LastFrameCollided = Time.frameCount;
            life -= Agressor.DamageValue;
            if (life <= 0)
            {
                // The collider is turned off so the broken chest stops receiving hits.
                this.collider.enabled = false;
                Broke = true;
                life -= Agressor.DamageValue;
                animator.CrossFade(animation.BreakAnimation, 0f);
                MonobehaviourMethods.DelayedCall(this, () =>
                {
                    AudioSingleton.instance.PlaySFX(animation.Sfx, transform.position, animation.SfxVolume);
                }, DelayToInstantiate);
                if (this.LotInstantiator != null)
                {
                    // Expects the aggressor to also carry an AttackCollider whose Character is a
                    // CharacterController2D; the loot is created for that character.
                    AttackCollider ac = Agressor.GetComponent<AttackCollider>();
                    this.LotInstantiator.InstantiateRandomLots((CharacterController2D)ac.Character);
                }
                AfterBreak();
            }
        }

        public virtual void AfterBreak()
        {
            if (specialItem.SpecialItemPrefab != null)
            {
                GameObject specialItemInstantiated = Instantiate(specialItem.SpecialItemPrefab, specialItem.PositionToInstantiate.position, Quaternion.identity) as GameObject;
                StartCoroutine(flutuateItem(specialItemInstantiated));
            }


            ChestCounter.instance.Add();

            // The save waits for level completion, so breaking a chest and then leaving the level
            // without finishing it stores nothing.
            ScorePanel.instance.OnLevelCompleted += new ScorePanel.EventHandler(delegate
            {
                string id = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ".bau" + BauID;
                PlayerPrefs.SetInt(id, 1);
            });
        }

        IEnumerator flutuateItem(GameObject obj)
        {

            Rigidbody2D rb = obj.GetComponent<Rigidbody2D>();
            // Gravity is turned off so the item hovers instead of falling.
            if (rb)
            {
                rb.gravityScale = 0;
            }

            // t swings between about -1 and 1; sin(t·π/2) maps it to a vertical offset between
            // -FlutuateDistance and FlutuateDistance, e.g. t = 0.5 gives about 0.71 times the
            // distance.
            float t = 0;
            bool down = false;
            while (obj != null)
            {
                if (!down)
                {
                    t += Time.deltaTime * specialItem.FlutuateLerpSpeed;
                }
                else
                {
                    t -= Time.deltaTime * specialItem.FlutuateLerpSpeed;
                }
                if (t > 0.99f || t < -0.99f)
                {
                    down = !down;
                }
                float pos = Mathf.Sin(t * Mathf.PI * 0.5f) * specialItem.FlutuateDistance;
                // The item eases toward the moving target rather than jumping to it.
                obj.transform.position = Vector3.Lerp(obj.transform.position, specialItem.PositionToFlutuate.position + Vector3.up * pos, specialItem.FlutuateLerpSpeed * Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
