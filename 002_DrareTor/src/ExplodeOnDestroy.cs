using UnityEngine;

/// <summary>
/// Spawns the explosion prefab at the offset position whenever this object is destroyed, but not
/// when its scene is unloaded or the game quits.
/// </summary>
public class ExplodeOnDestroy : MonoBehaviour
{
    public GameObject explosionPrefab;
    public Vector3 offset;
    void OnDestroy()
    {
        if (!gameObject.scene.isLoaded) return;
        GameObject ps = Instantiate(explosionPrefab, transform.position + offset, transform.rotation);
        
    }
}
