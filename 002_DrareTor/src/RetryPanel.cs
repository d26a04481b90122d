/*
 * Panel for after the character dies. Both buttons first discard the level's gold gains, then
 * start a half-second faded load, either reloading the active scene or going to
 * LevelSelectorSceneName, and close the panel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Tela de desistencia. Feita para abrir quando o personagem morre.
/// </summary>
public class RetryPanel : CallablePanel
{
    public RetryPanel instance;
    public string LevelSelectorSceneName = "LevelSelector";

    void Start()
    {
        instance = this;
    }

    public void ReloadScene()
    {
        print("ReloadScene");
        GoldCounter.DiscardGains();
        SceneManager.GetActiveScene().name.LoadSceneWithFades(0.5f);
        Close();
    }

    public void ExitToLevelSelector()
    {
        print("ExitToLevelSelector");
        GoldCounter.DiscardGains();
        LevelSelectorSceneName.LoadSceneWithFades(0.5f);
        Close();
    }
}
