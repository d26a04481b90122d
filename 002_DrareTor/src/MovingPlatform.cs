using UnityEngine;

/// <summary>
/// A platform a walker can stand on. Its body's velocity is added to the walk of the player on it.
/// </summary>
public class MovingPlatform : MonoBehaviour
{
    public Rigidbody2D rb;
}
