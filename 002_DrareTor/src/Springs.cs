/*
 * Spring pad that squashes its sprite and pushes the player upward while the player's collider is
 * in its trigger. Each contact callback calls ApplyAbsortion, which scales the sprite by the
 * player's height above PressedPoint and adds upward velocity that grows as the player sinks. On
 * exit, the player's vertical speed is clamped between MinYVelocity and MaxYVelocity and the
 * sprite eases back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DrareTor;

/// <summary>
/// Faz o heroi dar um grande pulo!
/// </summary>
public class Springs : MonoBehaviour {
    public Transform Sprite;
    public Transform ReleasedPoint;
    public Transform PressedPoint;
    private float DistanceBetweenReleassedAndPressed;
    private float DistanceBetweenPlayerFootAndBase;
    private Vector3 initialScale;
    public LayerMask playerlayer = 1 << 8;
    public float CineticForce = 5f;
    public float forceGain = 2f;
    public float RetentionPow = 4f;
    public float MaxYVelocity = 50f;
    public float MinYVelocity = 10f;
    public AudioClip sfx;
    [Range(0, 1)]
    public float sfxVolume;

    public void Start()
    {
        // Full travel of the spring; ApplyAbsortion divides by it, and Start caches it together
        // with the sprite's rest scale.
        DistanceBetweenReleassedAndPressed = ReleasedPoint.position.y - PressedPoint.position.y;
        initialScale = Sprite.localScale;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (playerlayer.Contains(collision.gameObject.layer))
        {
            ApplyAbsortion(collision);
            AudioSingleton.instance.PlaySFX(sfx, transform.position, sfxVolume);
        }
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (playerlayer.Contains(collision.gameObject.layer))
        {
            ApplyAbsortion(collision);
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (playerlayer.Contains(collision.gameObject.layer))
        {
            ApplyAbsortion(collision);
            Rigidbody2D r = collision.GetComponent<Rigidbody2D>();
            // The player always leaves with an upward speed of at least MinYVelocity.
            r.velocity = new Vector2(r.velocity.x, Mathf.Clamp(r.velocity.y, MinYVelocity, MaxYVelocity));
            if (Sprite.localScale.y < initialScale.y)
            {
                StopAllCoroutines();
                StartCoroutine(ReturnToNormalSpriteScale());
            }
        }
    }

    IEnumerator ReturnToNormalSpriteScale()
    {
        while (Sprite.localScale.y < initialScale.y - 0.001f)
        {
            yield return new WaitForEndOfFrame();
            Vector3 newScale = Sprite.localScale;
            newScale.y = Mathf.Lerp(newScale.y, initialScale.y, 5f * Time.deltaTime);
            Sprite.localScale = newScale;
        }
        yield return new WaitForEndOfFrame();
        Sprite.localScale = initialScale;
    }

    private void ApplyAbsortion(Collider2D collision)
    {
        DistanceBetweenPlayerFootAndBase = collision.transform.position.y - PressedPoint.position.y;
        Vector3 vector = Sprite.localScale;
        // Sprite height follows the player: with a travel of 1 and the player 0.5 above
        // PressedPoint, the y scale is half its rest value.
        vector.y = initialScale.y * (DistanceBetweenPlayerFootAndBase / DistanceBetweenReleassedAndPressed);
        Sprite.localScale = vector;
        Rigidbody2D r = collision.GetComponent<Rigidbody2D>();
        // Example: ratio 0.5 and RetentionPow 4 give 0.0625; if the vertical speed plus that is
        // positive, forceGain 2 doubles it, so 0.125 * CineticForce 5 adds 0.625 upward.
        float Multiplier = Mathf.Pow(1 - DistanceBetweenPlayerFootAndBase / DistanceBetweenReleassedAndPressed, RetentionPow);
        if (r.velocity.y + Multiplier > 0)
            Multiplier *= forceGain;
        r.velocity += Vector2.up * (Multiplier * CineticForce);
        r.velocity = new Vector2(r.velocity.x, Mathf.Clamp(r.velocity.y, Mathf.NegativeInfinity, MaxYVelocity));
    }
}
