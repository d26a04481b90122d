using UnityEngine;

/// <summary>
/// Hidden behaviour that runs coroutines for static helpers and for components that can not run
/// them (CanvasGroup, RectTransform, SpriteRenderer). It is made on demand, kept across scene
/// loads, and made again when it was destroyed.
/// </summary>
public class CoroutineRunner : MonoBehaviour
{
    static CoroutineRunner instance;

    public static CoroutineRunner Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject runner = new GameObject("CoroutineRunner");
                DontDestroyOnLoad(runner);
                instance = runner.AddComponent<CoroutineRunner>();
            }
            return instance;
        }
    }
}
