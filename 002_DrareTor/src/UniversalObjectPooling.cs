using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses inactive copies of a prefab instead of instantiating new ones. Only copies made here are
/// pooled, and a copy goes back to the pool by being deactivated.
/// </summary>
public static class UniversalObjectPooling
{
    static readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    public static GameObject PooledInstantiate(GameObject prefab)
    {
        return PooledInstantiate(prefab, prefab.transform.position, prefab.transform.rotation);
    }

    public static GameObject PooledInstantiate(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        List<GameObject> pool;
        if (!pools.TryGetValue(prefab, out pool))
        {
            pool = new List<GameObject>();
            pools.Add(prefab, pool);
        }
        // Copies destroyed elsewhere, e.g. by a scene load, leave the pool.
        pool.RemoveAll(n => n == null);

        GameObject copy = pool.Find(n => !n.activeSelf);
        if (copy == null)
        {
            copy = Object.Instantiate(prefab, position, rotation);
            pool.Add(copy);
            return copy;
        }
        // Placed before it is activated, so its OnEnable already sees the new position.
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        copy.SetActive(true);
        return copy;
    }

    /// <summary>
    /// Deactivates the object after the given seconds of scaled time, so it can be reused.
    /// </summary>
    public static void DesativateObjectAfterSeconds(GameObject target, float seconds)
    {
        CoroutineRunner.Instance.StartCoroutine(DesativateAfter(target, seconds));
    }

    static IEnumerator DesativateAfter(GameObject target, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        if (target != null)
        {
            target.SetActive(false);
        }
    }
}
