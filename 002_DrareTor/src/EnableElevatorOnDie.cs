/*
 * Component with empty Start and Update, so adding it to an object has no effect.
 */
using UnityEngine;

public class EnableElevatorOnDie : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
