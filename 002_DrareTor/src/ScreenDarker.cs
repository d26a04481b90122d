using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen dimming image under a canvas. It fades on unscaled time, so it also works while a
/// panel holds the time scale at 0. Each GoDarken makes its own darker, removed by its GoClear.
/// </summary>
public class ScreenDarker : MonoBehaviour
{
    public float Darkness = 0.6f;
    public float FadeTime = 0.3f;

    Image image;
    float targetAlpha;

    /// <summary>
    /// Made as the canvas' last child, so a panel that moves itself last afterwards stays above it.
    /// </summary>
    public static ScreenDarker GoDarken(Canvas canvas)
    {
        GameObject darker = new GameObject("ScreenDarker", typeof(RectTransform));
        RectTransform rect = darker.GetComponent<RectTransform>();
        rect.SetParent(canvas.transform, false);
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;

        ScreenDarker screenDarker = darker.AddComponent<ScreenDarker>();
        screenDarker.image = darker.AddComponent<Image>();
        screenDarker.image.color = new Color(0, 0, 0, 0);
        screenDarker.targetAlpha = screenDarker.Darkness;
        return screenDarker;
    }

    public void GoClear()
    {
        targetAlpha = 0;
    }

    void Update()
    {
        float alpha = Mathf.MoveTowards(image.color.a, targetAlpha, Darkness / FadeTime * Time.unscaledDeltaTime);
        image.SetAlpha(alpha);
        if (targetAlpha == 0 && alpha == 0)
        {
            Destroy(gameObject);
        }
    }
}
