using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An attack hitbox. Every DamageTaker whose collider enters this trigger takes the hit, except the
/// one that carries the hitbox.
/// </summary>
public class EnemyAIAttackCollider : MonoBehaviour
{
    [Header("Damage")]
    public float DamageValue = 1;
    public float DamageMultiplier = 1;
    public float additionalStun;
    public Vector2 DragForce;
    /// <summary>
    /// A forced hit reaches the player during its immunity time.
    /// </summary>
    public bool force;
    /// <summary>
    /// Special damage tags, e.g. "Glue", "FlameDamage" or "TNT".
    /// </summary>
    public List<string> flags = new List<string>();

    public virtual void OnTriggerEnter2D(Collider2D col)
    {
        DamageTaker target = col.GetComponent<DamageTaker>();
        if (target != null && target != GetComponentInParent<DamageTaker>())
        {
            Hit(target);
        }
    }

    /// <summary>
    /// The side is read from the character that carries the hitbox, or from the hitbox itself when
    /// it flies alone. Example: an aggressor at x 3 hitting a target at x 1 is on the right.
    /// </summary>
    protected void Hit(DamageTaker target)
    {
        DamageTaker owner = GetComponentInParent<DamageTaker>();
        float x = owner != null ? owner.transform.position.x : transform.position.x;
        target.TakeDamage(this, x > target.transform.position.x);
    }

    /// <summary>
    /// Enemy attacks keep no experience. The player's AttackCollider hands it to the player.
    /// </summary>
    public virtual void RewardExperience(float Xp)
    {
    }
}
