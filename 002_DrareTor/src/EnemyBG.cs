using UnityEngine;

/// <summary>
/// An enemy of the simple Player controller. Each melee hit takes health, and at 0 it is gone.
/// </summary>
public class EnemyBG : MonoBehaviour
{
    public int health = 3;

    public void TakeDamage(int damage)
    {
        health -= damage;
        if (health <= 0)
        {
            Destroy(gameObject);
        }
    }
}
