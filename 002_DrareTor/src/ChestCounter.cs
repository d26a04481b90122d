/*
 * Singleton tally of found chests: each Add reveals the next found-chest icon with a pulse and
 * fade-in and fades out its slot, while calls past totalChest only raise the count.
 */
using UnityEngine;
using UnityEngine.UI;
public class ChestCounter : MonoBehaviour {
	public static ChestCounter instance;

	public int totalChest = 2;
	public int chestCount = 0;
	public Image[] ChestsFound;
	public Image[] slotsCanvas;

	void Start () {
		instance = this;
		ChestsFound[0].SetAlpha(0f);
		ChestsFound[1].SetAlpha(0f);
		ChestsFound[0].enabled = false;
        ChestsFound[1].enabled = false;
    }
	public void Add () {
		chestCount++;
		if (chestCount <= totalChest) {
			if (ChestsFound[chestCount-1] != null)
			{
				ChestsFound[chestCount-1].enabled = true;
				ChestsFound[chestCount-1].GetComponent<RectTransform>().Pulse(2, 0.3f);
				ChestsFound[chestCount-1].FadeIn(0.3f);
				slotsCanvas[chestCount-1].FadeOut(0.3f);
			}
		}
	}
}
