/*
 * Publishes the HUD's transform in a static field on Awake; when several HUDs wake, the last one
 * is kept.
 */
using UnityEngine;

public class HUD : MonoBehaviour
{
    public static Transform rootTransform;
    private void Awake()
    {
        rootTransform = transform;
    }
}
