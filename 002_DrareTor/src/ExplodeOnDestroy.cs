using UnityEngine;

/// <summary>
/// Spawns the explosion prefab at the offset position whenever this object is destroyed.
/// </summary>
public class ExplodeOnDestroy : MonoBehaviour
{
    public GameObject explosionPrefab;
    public Vector3 offset;
    void OnDestroy()
    {
        GameObject ps = Instantiate(explosionPrefab, transform.position + offset, transform.rotation);
        
    }
}
