/*
 * Each frame ManaCounter eases the bar toward _Mana/maxMana. The text shows maxMana times the
 * displayed fill, truncated by the int cast. Example: max 50 and fill 0.99 show "49".
 */
using DrareTor;
using UnityEngine;
using UnityEngine.UI;

public class ManaCounter : MonoBehaviour
{
    [GetComponentHere]
    public Image manaBar;
    public Text manaBarText;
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
        manaBar.fillAmount = Mathf.Lerp(manaBar.fillAmount, character.mana._Mana / character.mana.maxMana, LerpSpeed * Time.deltaTime);
        manaBarText.text = ((int)(character.mana.maxMana * manaBar.fillAmount)).ToString();
    }
}
