/*
 * Sells a power-up for gold after a confirmation dialog. The duration is stored in PlayerPrefs
 * under "PowerUp." plus ItemName, and the buy button stays disabled while that stored value is
 * above zero.
 */
using UnityEngine;
using UnityEngine.UI;
using DrareTor;
using TalnoVia;

public class BuyPowerUp : MonoBehaviour
{
    public float cost;
    public int Duration;
    public string ItemName = "FireBall";
    public Button buttonToDisable;
    public void Awake()
    {
        // A previously bought power-up that still has charges left keeps the button locked when
        // the scene loads.
        if ((PlayerPrefs.HasKey("PowerUp." + ItemName) && PlayerPrefs.GetInt("PowerUp." + ItemName) > 0))
        {
            buttonToDisable.interactable = false;
        }
    }

    public void Buy()
    {
        // If the gold is short, only a notice is shown and nothing is charged.
        if (GoldCounter.Value < cost)
        {
            MenuUtility.DisplayDialog("You do not have enough coins.", null, null, HUD.rootTransform);
        }
        else
        {
            MenuUtility.DisplayDialog("Do you want waste " + cost + " coins in " + ItemName + "?", () =>
            {
                // Gold is taken only when the player confirms the dialog, not when it opens.
                GoldCounter.instance.Subtract(cost);
                PlayerPrefs.SetInt("PowerUp." + ItemName, Duration);

                PlayerPrefs.SetString("EquipedPowerUp", "Fire Ball");
                buttonToDisable.interactable = false;
            }, null, HUD.rootTransform);

        }
    }
}
