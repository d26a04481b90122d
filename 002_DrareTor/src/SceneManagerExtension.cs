using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class SceneManagerExtension
{
    /// <summary>
    /// Fades the screen to black over the given seconds of unscaled time, then loads the scene.
    /// The overlay belongs to the old scene and goes with it.
    /// </summary>
    public static void LoadSceneWithFades(this string scene, float seconds)
    {
        GameObject fade = new GameObject("SceneFade", typeof(RectTransform));
        fade.AddComponent<Canvas>();
        Image image = fade.AddComponent<Image>();
        image.color = new Color(0, 0, 0, 0);
        image.StartCoroutine(FadeAndLoad(image, scene, seconds));
    }

    static IEnumerator FadeAndLoad(Image image, string scene, float seconds)
    {
        yield return image.FadeIn(seconds);
        SceneManager.LoadScene(scene);
    }
}
