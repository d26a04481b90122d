/*
 * Valuable holds a numeric Value, which LotInstantiator sets on spawn and ManaPotion adds to mana.
 */
using UnityEngine;

public class Valuable : MonoBehaviour
{
    public float Value;
}
