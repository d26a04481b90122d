/*
 * Item that, when collected, invokes each CallFunction in CallMethodWhenItIsPickedUp by passing
 * them to CallAll with false.
 */
using UnityEngine;

public class Key : Item
{
    public CallFunction[] CallMethodWhenItIsPickedUp;
    public override void OnCollect(Collider2D col)
    {
        CallFunction.CallAll(CallMethodWhenItIsPickedUp, false);
    }
    
}
