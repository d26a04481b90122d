/*
 * Coin pickup that adds its integer value to the gold counter and pops up a text at its position.
 */
using UnityEngine;

public class Coin : Item {
	public GameObject HitCounterPopup;
    [Tooltip("To use poupUpText the value must be 0.")]
    public string poupUpText;
	public override void OnCollect(Collider2D col) {
		GoldCounter.instance.Add((int)Value);
		if (HitCounterPopup != null) {
            // A zero value shows poupUpText instead of "+0".
            if ((int)Value == 0)
            {
                TextPopUp.Create(HitCounterPopup, transform.position, poupUpText);
            }
            else
            {
                TextPopUp.Create(HitCounterPopup, transform.position, "+" + (int)Value);
            }
		}
	}
}
