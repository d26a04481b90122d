using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The game's extension methods. UI fades, pulses and slides run on unscaled time, so they also
/// play while a panel holds the time scale at 0. Coroutines of components that are no behaviours
/// run on the CoroutineRunner and end when their component is destroyed.
/// </summary>
public static class OwnExtensions
{
    static readonly Dictionary<RectTransform, Coroutine> slides = new Dictionary<RectTransform, Coroutine>();

    #region Graphic
    public static void SetAlpha(this Graphic graphic, float alpha)
    {
        Color color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }

    /// <summary>
    /// Fades from the current alpha to 1; the returned coroutine can be yielded.
    /// </summary>
    public static Coroutine FadeIn(this Graphic graphic, float seconds)
    {
        return graphic.StartCoroutine(FadeRoutine(graphic, graphic.SetAlpha, graphic.color.a, 1, seconds, true, null));
    }

    /// <summary>
    /// Fades from the current alpha to 0 and, with disable, then disables the graphic.
    /// </summary>
    public static Coroutine FadeOut(this Graphic graphic, float seconds, bool disable = false)
    {
        Action done = null;
        if (disable)
        {
            done = () => graphic.enabled = false;
        }
        return graphic.StartCoroutine(FadeRoutine(graphic, graphic.SetAlpha, graphic.color.a, 0, seconds, true, done));
    }
    #endregion

    #region CanvasGroup
    public static Coroutine FadeIn(this CanvasGroup group, float seconds)
    {
        return CoroutineRunner.Instance.StartCoroutine(FadeRoutine(group, a => group.alpha = a, group.alpha, 1, seconds, true, null));
    }

    /// <summary>
    /// Scales up to scale times its size and back over the given seconds.
    /// </summary>
    public static void Pulse(this CanvasGroup group, float scale, float seconds)
    {
        CoroutineRunner.Instance.StartCoroutine(PulseRoutine(group.transform, scale, seconds));
    }
    #endregion

    #region RectTransform
    /// <summary>
    /// Scales up to scale times its size and back over the given seconds.
    /// </summary>
    public static void Pulse(this RectTransform rectTransform, float scale, float seconds)
    {
        CoroutineRunner.Instance.StartCoroutine(PulseRoutine(rectTransform, scale, seconds));
    }

    /// <summary>
    /// Moves anchoredPosition from one point to the other; a new slide replaces a running one.
    /// </summary>
    public static void SlideFromTo(this RectTransform rectTransform, Vector2 from, Vector2 to, float seconds)
    {
        Coroutine running;
        if (slides.TryGetValue(rectTransform, out running) && running != null)
        {
            CoroutineRunner.Instance.StopCoroutine(running);
        }
        slides[rectTransform] = CoroutineRunner.Instance.StartCoroutine(SlideRoutine(rectTransform, from, to, seconds));
    }
    #endregion

    #region Other components
    /// <summary>
    /// Fades to 0 on scaled time, like the world it is in.
    /// </summary>
    public static void FadeOut(this SpriteRenderer spriteRenderer, float seconds)
    {
        CoroutineRunner.Instance.StartCoroutine(FadeRoutine(spriteRenderer, a =>
        {
            Color color = spriteRenderer.color;
            color.a = a;
            spriteRenderer.color = color;
        }, spriteRenderer.color.a, 0, seconds, false, null));
    }

    /// <summary>
    /// Gives localScale.x the sign of the value and keeps its size.
    /// </summary>
    public static void ScaleXSign(this Transform transform, float sign)
    {
        Vector3 scale = transform.localScale;
        scale.x = Mathf.Abs(scale.x) * Mathf.Sign(sign);
        transform.localScale = scale;
    }
    #endregion

    #region LayerMask
    public static bool Contains(this LayerMask layerMask, int layer)
    {
        return (layerMask.value & (1 << layer)) != 0;
    }

    public static bool Contains(this LayerMask layerMask, Collider2D collider)
    {
        return layerMask.Contains(collider.gameObject.layer);
    }

    /// <summary>
    /// Tests the layer of the other object of the collision.
    /// </summary>
    public static bool Contains(this LayerMask layerMask, Collision2D collision)
    {
        return layerMask.Contains(collision.gameObject.layer);
    }
    #endregion

    public static List<T> ArrayToList<T>(this T[] array)
    {
        return new List<T>(array);
    }

    /// <summary>
    /// Draws the bounds moved by offset, mirrored around the offset's x with mirrorX.
    /// </summary>
    public static void DrawBox(this Bounds bounds, Vector3 offset, bool mirrorX, Color color, float duration)
    {
        float xMin = mirrorX ? -bounds.min.x : bounds.min.x;
        float xMax = mirrorX ? -bounds.max.x : bounds.max.x;
        Vector3 a = offset + new Vector3(xMin, bounds.min.y);
        Vector3 b = offset + new Vector3(xMin, bounds.max.y);
        Vector3 c = offset + new Vector3(xMax, bounds.max.y);
        Vector3 d = offset + new Vector3(xMax, bounds.min.y);
        Debug.DrawLine(a, b, color, duration);
        Debug.DrawLine(b, c, color, duration);
        Debug.DrawLine(c, d, color, duration);
        Debug.DrawLine(d, a, color, duration);
    }

    #region Routines
    static IEnumerator FadeRoutine(Object target, Action<float> setAlpha, float from, float to, float seconds, bool unscaled, Action done)
    {
        for (float t = 0; t < seconds; t += unscaled ? Time.unscaledDeltaTime : Time.deltaTime)
        {
            if (target == null)
            {
                yield break;
            }
            setAlpha(Mathf.Lerp(from, to, t / seconds));
            yield return null;
        }
        if (target == null)
        {
            yield break;
        }
        setAlpha(to);
        if (done != null)
        {
            done();
        }
    }

    static IEnumerator PulseRoutine(Transform transform, float scale, float seconds)
    {
        Vector3 original = transform.localScale;
        for (float t = 0; t < seconds; t += Time.unscaledDeltaTime)
        {
            if (transform == null)
            {
                yield break;
            }
            transform.localScale = original * Mathf.Lerp(1, scale, Mathf.Sin(Mathf.PI * t / seconds));
            yield return null;
        }
        if (transform != null)
        {
            transform.localScale = original;
        }
    }

    static IEnumerator SlideRoutine(RectTransform rectTransform, Vector2 from, Vector2 to, float seconds)
    {
        for (float t = 0; t < seconds; t += Time.unscaledDeltaTime)
        {
            if (rectTransform == null)
            {
                yield break;
            }
            rectTransform.anchoredPosition = Vector2.Lerp(from, to, t / seconds);
            yield return null;
        }
        if (rectTransform != null)
        {
            rectTransform.anchoredPosition = to;
        }
    }
    #endregion
}
