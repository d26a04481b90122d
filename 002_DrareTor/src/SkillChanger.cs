/*
 * Pressing this UI element changes the GameManager player's moves by name: every skill in
 * SkillsToDisable is disabled, then every skill in SkillsToEnable is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Avisa ao GameManager que o jogador desbloqueou X habilidade
/// </summary>
public class SkillChanger : MonoBehaviour, IPointerDownHandler
{
    public string[] SkillsToEnable;
    public string[] SkillsToDisable;

    public void Click()
    {
        // Disabling runs first, so a name in both lists ends enabled.
        for (int i = 0; i < SkillsToDisable.Length; i++)
        {
            DrareTor.GameManager.instance.Player.DisableMove(SkillsToDisable[i]);
        }
        for (int i = 0; i < SkillsToEnable.Length; i++)
        {
            DrareTor.GameManager.instance.Player.EnableMove(SkillsToEnable[i]);
        }
    }

    public virtual void OnPointerDown(PointerEventData data)
    {
        Click();
    }
}
