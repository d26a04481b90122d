/*
 * Applies stored power-ups to the player once, when the scene starts. Start takes the player from
 * GameManager along with its attack hitbox. CarregaPowerUps then reads a charge count per power-up
 * key from PlayerPrefs and, for each key with a positive count, applies it to the player's moves,
 * stats or hitbox, shows its HUD icon through PowerUpUI.Instance and spends a charge. The HUD
 * refresh at the end runs only when a fireball set hasPowerUp.
 */
using UnityEngine;
using DrareTor;


public class PowerUpLoader : MonoBehaviour
{

    CharacterController2D player;
    AttackCollider attack;

   void Start()
    {
        player = GameManager.instance.Player;
        // The attack hitbox is hidden between attacks, so inactive children are searched too.
        attack = player.GetComponentInChildren<AttackCollider>(true);
        CarregaPowerUps();
    }

    /// <summary>
    /// Spends one charge: 1 becomes 0, so the next load skips the power-up. A stored 999999999 is
    /// left unchanged. Missing or non-positive counts return false and write nothing.
    /// </summary>
    private bool PowerUpUse(string powerUpName)
    {
        if (PlayerPrefs.HasKey(powerUpName))
        {
            int i = PlayerPrefs.GetInt(powerUpName);
            if (i > 0)
            {

                if (i != 999999999)
                    PlayerPrefs.SetInt(powerUpName, PlayerPrefs.GetInt(powerUpName) - 1);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when the key exists with a count above zero; nothing is written.
    /// </summary>
    private bool PowerUpisActive(string powerUpName)
    {
        if (PlayerPrefs.HasKey(powerUpName))
        {
            int i = PlayerPrefs.GetInt(powerUpName);
            if (i > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reports whether a power-up has at least one charge, without consuming it; equipableID is not read.
    /// </summary>
    private bool IsEquiped(string powerUpName, string equipableID)
    {
        if (PlayerPrefs.HasKey(powerUpName))
        {
            int i = PlayerPrefs.GetInt(powerUpName);
            if (i > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Each stored power-up that is loaded gives up one charge. For example, 3 charges become 2.
    /// </summary>
    private void CarregaPowerUps()
    {
        if (player != null)
        {
            // Each fireball level unlocks its own player move by name.
            string powerUpName = "PowerUp.FireBall";
            if (PowerUpisActive(powerUpName))
                if (IsEquiped(powerUpName, "magia"))
                {
                    player.EnableMove("FireBall 1");
                    // hasPowerUp is what makes PowerUpUI show the power-up button and mana bar.
                    player.hasPowerUp = true;
                    PowerUpUI.Instance.PowerUp_Fireball_Icon.SetActive(true);
                    print("<color=yellow>" + powerUpName + " Loaded ! </color> ");
                    PowerUpUse(powerUpName);
                }

            powerUpName = "PowerUp.FireBall2";
            if (PowerUpisActive(powerUpName))
                if (IsEquiped(powerUpName, "magia"))
                {
                    player.EnableMove("FireBall 2");
                    player.hasPowerUp = true;
                    print(powerUpName + ": Loaded ");
                    PowerUpUse(powerUpName);
                }

            powerUpName = "PowerUp.FireBall3";
            if (PowerUpisActive(powerUpName))
            {
                player.EnableMove("FireBall 3");
                player.hasPowerUp = true;
                print(powerUpName + ": Loaded ");
                PowerUpUse(powerUpName);
            }

            powerUpName = "Boost_Apple";
            if (PowerUpisActive(powerUpName))
            {
                // Life and its cap grow together; for example, 6 of 6 becomes 8 of 8.
                player.damage.life += 2;
                player.damage.MaxLife += 2;
                print(powerUpName + ": Loaded");
                PowerUpUI.Instance.Bosst_Apple_Icon.SetActive(true);
                PowerUpUse(powerUpName);
            }

            powerUpName = "boost_chip1";
            if (PowerUpisActive(powerUpName))
            {
                // Mana and its cap grow together by one.
                player.mana._Mana += 1;
                player.mana.maxMana += 1;
                print(powerUpName + ": Loaded");
                PowerUpUI.Instance.Bosst_Chip_Icon.SetActive(true);
                PowerUpUse(powerUpName);
            }

            powerUpName = "boost_ sandwich1";
            if (PowerUpisActive(powerUpName))
            {
                // Adds 2 to the Probability of every move flagged forceCritical; other moves are
                // untouched.
                foreach (CharacterController2D.Move m in player.moves)
                {
                    if (m.Misc.forceCritical)
                    {
                        m.Probability += 2;
                    }
                }
                print(powerUpName + ": Loaded");
                PowerUpUI.Instance.Bosst_Critical_Icon.SetActive(true);
                PowerUpUse(powerUpName);
            }
        }

        if (attack != null)
        {
            name = "Boost_Juice";
            if (PowerUpisActive(name))
            {
                // The hitbox's AddDamage grows by one per load.
                if(attack != null)
                attack.AddDamage += 1;
                PowerUpUI.Instance.Bosst_Juice_Icon.SetActive(true);
                PowerUpUse(name);
            }
        }

        if (player != null)
        {
            // The boost icons were already shown above; UpdateHUD is only needed for the button
            // and mana bar.
            if (player.hasPowerUp)
            {
                PowerUpUI.Instance.UpdateHUD();
            }
        }
    }
}
