/*
 * Component with empty Start and Update, so it does nothing on its own.
 */
using UnityEngine;

public class ExplodeShardsOnEnable : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
