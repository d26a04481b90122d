/*
 * Numbers puppy cages as they start and plays the matching animation. Any cage whose puppy was
 * already saved as freed in this scene is removed and credited to the counter.
 */
using UnityEngine;
using DrareTor;
using UnityEngine.SceneManagement;

public class PuppyCage : MonoBehaviour {
    [SerializeField]
    public static int BabyDogCount = 0;

    [ReadOnlyInPlayMode]
    public int BabyDogID;

    [AnimatorStatesDropdown]
    public string AnimationPuppy1;
    [AnimatorStatesDropdown]
    public string AnimationPuppy2;
    [AnimatorStatesDropdown]
    public string AnimationPuppy3;

    private Animator animator;

    public void Awake()
    {
        // Resets the shared count so each scene's numbering restarts at 1.
        BabyDogCount = 0;
    }

    // Use this for initialization
    public void Start()
    {
        BabyDogCount++;
        // The first cage to start gets 1, the second 2, and so on.
        BabyDogID = BabyDogCount;

        animator = GetComponent<Animator>();
        if (BabyDogID == 1)
            animator.CrossFade(AnimationPuppy1, 0);

        if (BabyDogID == 2)
            animator.CrossFade(AnimationPuppy2, 0);

        if (BabyDogID == 3)
            animator.CrossFade(AnimationPuppy3, 0);

        CasoOItemJaTiverSidoPegoDestruirEstePuppy();
    }

    private void CasoOItemJaTiverSidoPegoDestruirEstePuppy()
    {
        string keyStr = SceneManager.GetActiveScene().name + ".babyDog" + BabyDogID;
        // A stored value above zero counts as freed.
        if(PlayerPrefs.HasKey(keyStr) && (PlayerPrefs.GetInt(keyStr) > 0))
        {
            PuppyCounter.Instance.Add(1);
            Destroy(gameObject);
        }
    }
}
