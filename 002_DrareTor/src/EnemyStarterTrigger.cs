/*
 * Trigger holder that keeps one object inactive until a collider on the given layers enters it. It
 * then moves the object to the holder's position and activates it.
 */
using UnityEngine;

public class EnemyStarterTrigger : MonoBehaviour
{
    public GameObject CulledObject;
    public MonoBehaviour ScriptToStart;
    public LayerMask layer;


    public void Initialize(GameObject _object, Bounds TriggerBounds,LayerMask _layer)
    {
        this.CulledObject = _object;
        CulledObject.SetActive(false);
        BoxCollider2D b2d = gameObject.AddComponent<BoxCollider2D>();
        // Bounds extents are half-sizes, so doubling them gives the full box size. The bounds
        // center becomes the collider offset, local to the holder.
        b2d.size = TriggerBounds.extents * 2;
        b2d.offset = TriggerBounds.center;
        b2d.isTrigger = true;
        layer = _layer;
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        // Wakes the object only while it is inactive, so entering while it is active does nothing.
        // An object later disabled by distance can be restarted from here.
        if (layer.Contains(collision.gameObject.layer) && CulledObject != null && !CulledObject.activeInHierarchy)
        {
            CulledObject.transform.position = transform.position;
            CulledObject.SetActive(true);
        }
            
    }
}
