using UnityEngine;

public static class Physics2DDebug
{
    public static bool debug;

    /// <summary>
    /// Physics2D.Raycast that, while debug is on, draws the ray up to its hit (green) or its full
    /// length (red).
    /// </summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
    {
        RaycastHit2D hit = Physics2D.Raycast(origin, direction, distance, layerMask);
        if (debug)
        {
            Debug.DrawRay(origin, direction.normalized * (hit ? hit.distance : distance), hit ? Color.green : Color.red);
        }
        return hit;
    }
}
