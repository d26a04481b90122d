/*
 * Collectable that adds only a Value field and no behaviour in this class.
 */
using UnityEngine;

public class Gold : Collectable
{
    public float Value;
}
