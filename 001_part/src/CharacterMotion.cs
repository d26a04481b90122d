using UnityEngine;

public class CharacterMotion : MonoBehaviour
{
    private Animator animator;

    // Start is called before the first frame update 
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    // Update is called once per frame 
    void Update()
    {
        // Get inputs 
        float h_move = Input.GetAxis("Horizontal");

        // Flip character for move LEFT or RIGHT 
        Vector3 rotation = transform.localEulerAngles;
        // At zero input the y angle is left unchanged, so the character keeps facing its last
        // direction.
        if (h_move < 0)
        {
            // A 180-degree turn about y mirrors the character to face left.
            rotation.y = 180.0f;
        }
        else if (h_move > 0)
        {
            rotation.y = 0;
        }
        transform.localRotation = Quaternion.Euler(rotation);

        // Drive the walk animation from horizontal movement
        animator.SetFloat("Forward", Mathf.Abs(h_move));
    }
}
