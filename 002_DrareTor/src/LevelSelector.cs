/*
 * LoadScene plays Sfx if one is set, then loads the named scene with fades lasting FadeDuration.
 */
using UnityEngine;

public class LevelSelector : MonoBehaviour
{
    public AudioClip Sfx;
    public float FadeDuration = 0.72f;
    public float sfxVolume = 1;

    void Start()
    {
    }

    public void LoadScene(string name)
    {
        if (Sfx != null)
        {
            AudioSingleton.instance.PlaySFX(Sfx, transform.position, sfxVolume);
        }
        SceneManagerExtension.LoadSceneWithFades(name, FadeDuration);
    }
}
