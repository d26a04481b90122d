/*
 * Animates a door between open and closed each time Actuate is called. When each animation ends,
 * it runs the CallFunction list for the new state. Triggers make the door the Activator of a
 * DrareTor.CharacterController2D that enters, and clear it when that controller exits. The
 * inAnimation flag queues toggles, so each animation plays fully before the next one starts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Door : MonoBehaviour, Actuable
{
    [GetComponentHere(false,false)]
    public Animator animator;
    public bool Openned;
    public bool locked;
    int switchedTimes;

    [AnimatorStatesDropdown("animator", 0)]
    public string OpenDoorAnimation;
    [AnimatorStatesDropdown("animator", 0)]
    public string ClosedDoorAnimation;

    public CallFunction[] CallsWhenTheDoorHasBeenOpened, CallsWhenTheDoorHasBeenClosed;


    void Start()
    {
        if (Openned)
        {
            // A normalized time of 1 jumps to the end of the state, so the door starts in its pose
            // without playing the animation.
            animator.CrossFade(OpenDoorAnimation, 0, 0, 1);
        }
        else
        {
            animator.CrossFade(ClosedDoorAnimation, 0, 0, 1);
        }
    }

    public void UnlockTheDoor()
    {
        locked = false;
    }

    public int maxTimesToOpen = 9999;

    bool inAnimation = false;
    public void Actuate()
    {
        if (locked)
        {
            return;
        }

        // switchedTimes counts every toggle, whether opening or closing, and does not grow while
        // the door is locked.
        if(switchedTimes >= maxTimesToOpen)
        {
            return;
        }

        switchedTimes++;

        Openned = !Openned;
        if (Openned)
        {
            StartCoroutine(StartAndWaitAnimation(OpenDoorAnimation, CallsWhenTheDoorHasBeenOpened));
        }
        else
        {
            StartCoroutine(StartAndWaitAnimation(ClosedDoorAnimation, CallsWhenTheDoorHasBeenClosed));
        }
    }

    IEnumerator StartAndWaitAnimation(string animation, CallFunction[] functionsTocall)
    {
        // Rapid actuations start extra coroutines that check once per frame until the running one
        // clears inAnimation.
        while(inAnimation)
        {
            yield return new WaitForEndOfFrame();
        }

        inAnimation = true;

        animator.CrossFade(animation, 0);

        // Waiting one frame and one physics step lets the animator enter the new state, so the
        // clip length read below belongs to that state.
        yield return new WaitForEndOfFrame();
        yield return new WaitForFixedUpdate();
        AnimatorClipInfo[] clipInfo = animator.GetCurrentAnimatorClipInfo(0);
        yield return new WaitForSeconds(clipInfo[0].clip.length);

        CallFunction.CallAll(functionsTocall, false);
        inAnimation = false;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        DrareTor.CharacterController2D LLPlatformerController2D = collision.gameObject.GetComponent<DrareTor.CharacterController2D>();

        if(LLPlatformerController2D != null)
        {
            LLPlatformerController2D.Activator = this;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        DrareTor.CharacterController2D LLPlatformerController2D = collision.gameObject.GetComponent<DrareTor.CharacterController2D>();

        if (LLPlatformerController2D != null)
        {
            LLPlatformerController2D.Activator = null;
        }
    }
}
