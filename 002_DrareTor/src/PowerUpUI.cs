/*
 * Holds the power-up HUD objects as a scene singleton that PowerUpLoader uses. UpdateHUD hides the
 * button and both mana bars, then shows them again when the player has a power-up. The player is
 * fetched from GameManager on first use.
 */
using DrareTor;
using UnityEngine;

public class PowerUpUI : MonoBehaviour
{

    [SerializeField] public GameObject PowerUpButton;
    [SerializeField] public GameObject ManaBarShadow;
    [SerializeField] public GameObject ManaBar;
    [SerializeField] public GameObject PowerUp_Fireball_Icon;
    [SerializeField] public GameObject Bosst_Apple_Icon;
    [SerializeField] public GameObject Bosst_Juice_Icon;
    [SerializeField] public GameObject Bosst_Chip_Icon;
    [SerializeField] public GameObject Bosst_Critical_Icon;

    CharacterController2D character;

    public static PowerUpUI Instance;
    void Awake()
    {
        Instance = this;
    }
    private void Start()
    {
        UpdateHUD();
    }
    public void UpdateHUD()
    {
        // Without a button assigned, the whole refresh is skipped.
        if (PowerUpButton != null)
        {
            PowerUpButton.SetActive(false);
            ManaBarShadow.SetActive(false);
            ManaBar.SetActive(false);

            if (character == null)
            {
                character = GameManager.instance.Player;
            }

            if (character.hasPowerUp)
            {
                PowerUpButton.SetActive(true);
                ManaBarShadow.SetActive(true);
                ManaBar.SetActive(true);
            }
        }
    }

    private void Update()
    {

    }
}
