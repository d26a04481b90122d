/*
 * A freed-puppy collectible. Start gives it a value of 1, plays the cage-free animation for
 * BabyDogID 1, 2 or 3, and pushes it along transform.right. Collecting it counts immediately, but
 * saving waits for level completion.
 */
using UnityEngine;
using DrareTor;
using UnityEngine.SceneManagement;

public class Puppy : Item
{
    [AnimatorStatesDropdown]
    public string Animation_CageFree_Gordim;
    [AnimatorStatesDropdown]
    public string Animation_CageFree_Marrom;
    [AnimatorStatesDropdown]
    public string Animation_CageFree_Amarelo;

    [ReadOnlyInPlayMode]
    public int BabyDogID;

    private Animator animator;

    public float thrust = 10;
    // Use this for initialization
    public void Start()
    {
        Value = 1;
        animator = GetComponent<Animator>();
        if (BabyDogID == 1)
            animator.CrossFade(Animation_CageFree_Gordim, 0);

        if (BabyDogID == 2)
            animator.CrossFade(Animation_CageFree_Marrom, 0);

        if (BabyDogID == 3)
            animator.CrossFade(Animation_CageFree_Amarelo, 0);

        // A single push on start, with strength thrust.
        GetComponent<Rigidbody2D>().AddForce(transform.right * thrust);
    }

    public override void OnCollect(Collider2D col)
    {
        PuppyCounter.Instance.Add((int)Value);

        // Both writes wait for OnLevelCompleted, so leaving the level before completing it saves
        // nothing. The key matches the one PuppyCage checks.
        ScorePanel.instance.OnLevelCompleted += () =>
        {
            PlayerPrefs.SetInt(SceneManager.GetActiveScene().name + ".babyDog" + BabyDogID, 1);
        };

        ScorePanel.instance.OnLevelCompleted += () =>
        {
            // Adds one to the total freed count per collected puppy.
            PlayerPrefs.SetInt("PuppyFreeCount", PlayerPrefs.GetInt("PuppyFreeCount") + 1);
        };
    }

    // Update is called once per frame
    void Update()
    {

    }
}
