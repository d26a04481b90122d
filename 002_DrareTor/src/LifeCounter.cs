/*
 * Each frame LifeCounter eases the bar's fill toward life/MaxLife by LerpSpeed times deltaTime.
 * The text shows MaxLife times the displayed fill, rounded, so the number animates along with the
 * bar.
 */
using DrareTor;
using UnityEngine;
using UnityEngine.UI;

public class LifeCounter : MonoBehaviour
{
    [GetComponentHere]
    public Image lifeBar;
    public Text lifebarText;
    public CharacterController2D character;
    public float LerpSpeed = 5;

    void Start()
    {
        if (character == null)
        {
            character = GameManager.instance.Player;
        }
    }

    public void Update()
    {
        lifeBar.fillAmount = Mathf.Lerp(lifeBar.fillAmount, character.damage.life / character.damage.MaxLife, LerpSpeed * Time.deltaTime);
        // Example: MaxLife 100 and fill 0.456 show "46".
        lifebarText.text = Mathf.RoundToInt(character.damage.MaxLife * lifeBar.fillAmount).ToString();
    }
}
