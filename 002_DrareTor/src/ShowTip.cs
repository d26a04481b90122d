/*
 * Fades a tip's CanvasGroup in while a collider on playerLayer (layer 8 by default) is inside this
 * trigger, and out when it leaves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShowTip : MonoBehaviour
{
    [GetComponentHere]
    public CanvasGroup canvasGroup;
    public LayerMask playerLayer = 1 << 8;
    public float fadeSpeed = 5f;

    void Start()
    {
        canvasGroup.alpha = 0;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (playerLayer.Contains(collision.gameObject.layer))
        {
            // Stopping the other fade first keeps the fade-in and fade-out loops from fighting
            // over alpha.
            StopAllCoroutines();
            StartCoroutine(FadeInCo());
        }
    }
        
    IEnumerator FadeInCo()
    {
        while(canvasGroup.alpha < 0.9999f)
        {
            // Each frame closes fadeSpeed * deltaTime of the remaining gap, about 8% at 60 fps,
            // and the loop stops just short of 1 rather than setting it.
            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 1f, fadeSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (playerLayer.Contains(collision.gameObject.layer))
        {
            StopAllCoroutines();
            StartCoroutine(FadeOutCo());
        }
    }

    IEnumerator FadeOutCo()
    {
        while (canvasGroup.alpha > 0.0001f)
        {
            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 0f, fadeSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
    }
}
