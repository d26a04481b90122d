/*
 * Item that, when collected, adds its Value truncated to an int to the gem counter and shows a
 * "+N" popup at its own position.
 */
using UnityEngine;

public class Gem : Item
{
    
    public override void OnCollect(Collider2D col)
    {
        GemCounter.Instance.Add((int)Value);
        EvaporateTextPopup.Create("GemCounterPopUp", transform.position, "+"+(int)Value);
    }
}
