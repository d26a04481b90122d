/*
 * When something on `layer` enters the trigger and has a CharacterController2D, ManaPotion adds
 * Value to its mana, clamped to 0..maxMana, and destroys the potion. The sound plays for any
 * object on the layer.
 */
using DrareTor;
using UnityEngine;

public class ManaPotion : Item
{
    public LayerMask layer;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (layer.Contains(collision.gameObject.layer))
        {
            CharacterController2D character = collision.gameObject.GetComponent<CharacterController2D>();
            if(character != null)
            {
                // Example: mana 40, max 50 and Value 20 give 50.
                character.mana._Mana = Mathf.Clamp(character.mana._Mana + Value, 0, character.mana.maxMana);
                Destroy(gameObject);
            }

            AudioSingleton.instance.PlaySFX(Sfx, transform.position, SfxVolume);
        }
    }
}
