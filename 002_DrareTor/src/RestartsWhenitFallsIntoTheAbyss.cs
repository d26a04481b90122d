/*
 * Reloads the active scene by name whenever this object's world y position drops below
 * YPositionToRestart, checked every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestartsWhenitFallsIntoTheAbyss : MonoBehaviour
{
    public float YPositionToRestart = -20f;

    void Start()
    {

    }

    void Update()
    {
        if (transform.position.y < YPositionToRestart)
        {
            //RestartsScene
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
}
