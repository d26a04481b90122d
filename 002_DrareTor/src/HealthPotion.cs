/*
 * Item that heals a collecting CharacterController2D by Value, clamped between 0 and MaxLife.
 * Colliders without that component get no effect.
 */
using DrareTor;
using UnityEngine;

public class HealthPotion : Item
{
    public LayerMask layer;
    public override void OnCollect(Collider2D collision)
    {
        var c = collision.gameObject.GetComponent<CharacterController2D>();
        if(c != null)
            c.damage.life = Mathf.Clamp(c.damage.life + Value, 0, c.damage.MaxLife);
        
    }
}
