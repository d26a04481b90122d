/*
 * Lets the player push this box sideways. Each collision with a playerlayer object refreshes
 * pressedByPlayer for 0.2 seconds, records the player and sets started. FixedUpdate then drives
 * the dragging animation and the rigidbody constraints while the player keeps moving into the box.
 * It resets everything once that stops.
 */
using UnityEngine;
using System;
using DrareTor;

public class DragableBox : MonoBehaviour
{
    public AudioClip[] sfx;
    public float SfxVolume;

    public float Delay = 1, _Delay = 1;
    public LayerMask playerlayer;
    public LayerMask groundLayer;

    [GetComponentHere(true, true)]
    public Rigidbody2D rb;
    [GetComponentHere(true, true)]
    public Animator an;
    
    public bool started;

    public TempBool pressedByPlayer;

    CharacterController2D player;

    public Vector2 collisionNormal;

    void Start()
    {
        _Delay = Delay;
    }

    public void FixedUpdate()
    {
        if(!started)
        {
            return;
        }

        // Only near-horizontal contacts count: an absolute normal.x above 0.95 means the player is
        // touching a side, not the top.
        if(pressedByPlayer && player != null && Mathf.Abs(collisionNormal.x) > 0.95f)
        {
            // The player must be moving toward the box: rightward with the box on its right, or
            // leftward with the box on its left.
            if ((player.velocity.x > 0 && transform.position.x > player.transform.position.x) ||
            (player.velocity.x < 0 && transform.position.x < player.transform.position.x))
            {
                if (Mathf.Abs(player.velocity.x) > 0.000002f)
                {
                    if (player.velocity.x > 0)
                    {
                        transform.ScaleXSign(1);
                    }
                    else
                    {
                        transform.ScaleXSign(-1);
                    }
                    an.SetBool("dragging", true);
                    // Y stays frozen throughout, so the box only slides along X. Rotation is
                    // released only after Delay seconds of pushing; for example, Delay 1 with a
                    // 0.02 fixed step takes 50 steps.
                    _Delay -= Time.fixedDeltaTime;
                    if (_Delay > 0)
                    {
                        rb.constraints = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
                    }
                    else
                    {
                        rb.constraints = RigidbodyConstraints2D.FreezePositionY;
                    }
                }
                else
                {
                    // A player who presses without moving keeps started set, but the countdown
                    // starts over.
                    rb.constraints = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
                    an.SetBool("dragging", false);
                    _Delay = Delay;
                }
                return;
            }
        }

        // Reached when the press has expired, there is no player, or the contact is not a side
        // push toward the box. Clearing started stops further work until the next collision.
        rb.constraints = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
        an.SetBool("dragging", false);
        _Delay = Delay;
        started = false;
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (playerlayer.Contains(collision))
        {
            pressedByPlayer.set(true, 0.2f);
            player = collision.gameObject.GetComponent<CharacterController2D>();
            started = true;
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        if (playerlayer.Contains(collision))
        {
            // The normal is updated only here, so the first step after an Enter still uses the
            // previous contact's normal.
            collisionNormal = collision.contacts[0].normal;
            pressedByPlayer.set(true, 0.2f);
            player = collision.gameObject.GetComponent<CharacterController2D>();
            started = true;
        }
    }
}
