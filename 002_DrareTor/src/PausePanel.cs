/*
 * PausePanel sets the static instance in Start. Opening the panel writes the explored cells into
 * the minimap. LoadScene saves gems, treats an empty name as the current scene, loads with a
 * 1-second fade and closes the panel.
 */
using DrareTor;
using UnityEngine.SceneManagement;

public class PausePanel : CallablePanel
{
    public static PausePanel instance;
    public LevelMap levelMap;

    public void Start()
    {
        instance = this;
    }

    public override void Call()
    {
        // While Waiting, Call does nothing, so the map is not re-applied.
        if (Waiting) { return; }

        base.Call();

        levelMap.ApplyShadowMapCleaning();
    }

    public void LoadScene(string name)
    {
        GemCounter.Instance.SalvarValueNoRegistro();
        if(name == string.Empty) { name = SceneManager.GetActiveScene().name; }
        SceneManagerExtension.LoadSceneWithFades(name,1);
        Close();
    }
}
