using UnityEngine;

/// <summary>
/// Anything an attack hitbox can hit. The hitbox calls TakeDamage on the taker it touches.
/// </summary>
public class DamageTaker : MonoBehaviour
{
    public virtual void TakeDamage(EnemyAIAttackCollider Agressor, bool agressorOnRight)
    {
    }
}
