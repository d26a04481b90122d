/*
 * A switch the player toggles. Entering the trigger makes it the player's Activator and leaving
 * clears that. Actuate flips On, plays the matching animator state, then after the clip's length
 * calls the matching CallFunction list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DrareTor;

/// <summary>
/// Script que da ao jogador a capacidade de ativar objetos
/// </summary>
public class Switch : DamageTaker, Actuable
{
    [GetComponentHere]
    public Animator animator;
    public bool On;
    public int MaxTimesToSwitch = 2;
    private int switchedTimes;
    [AnimatorStatesDropdown("animator")]
    public string SwitchedOnAnimation;
    [AnimatorStatesDropdown("animator")]
    public string SwitchedOffAnimation;
    public CallFunction[] CallWhenSwitchedOn, CallWhenSwitchedOff;

    void Start()
    {
        // Normalized time 1 jumps straight to the state's end, so the starting pose matches On
        // without playing the animation.
        if (On)
            animator.CrossFade(SwitchedOnAnimation, 0, 0, 1);
        else
            animator.CrossFade(SwitchedOffAnimation, 0, 0, 1);
    }


    public void Actuate()
    {
        // Caps total toggles; with the default of 2 the switch can flip twice and then ignores
        // further actuation.
        if (switchedTimes >= MaxTimesToSwitch) return;
        switchedTimes++;
        On = !On;
        if (On)
            StartCoroutine(StartAndWaitAnimation(SwitchedOnAnimation, CallWhenSwitchedOn));
        else
            StartCoroutine(StartAndWaitAnimation(SwitchedOffAnimation, CallWhenSwitchedOff));
    }

    IEnumerator StartAndWaitAnimation(string animation, CallFunction[] functionsTocall)
    {
        animator.CrossFade(animation, 0);
        // Waits a frame and a physics step before reading clip info from layer 0, then waits the
        // clip's length, so callbacks fire once the animation has played.
        yield return new WaitForEndOfFrame();
        yield return new WaitForFixedUpdate();
        AnimatorClipInfo[] clipInfo = animator.GetCurrentAnimatorClipInfo(0);
        yield return new WaitForSeconds(clipInfo[0].clip.length);
        CallFunction.CallAll(functionsTocall, false);
    }

    public void Test()
    {
        print("Funcionando o acionador");
    }

    public void Test2()
    {
        print("Funcionando o acionador 2");
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        CharacterController2D player = collision.gameObject.GetComponent<CharacterController2D>();
        if (player != null)
        {
            player.Activator = this;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        CharacterController2D player = collision.gameObject.GetComponent<CharacterController2D>();
        if (player != null)
        {
            player.Activator = null;
        }
    }

    public override void TakeDamage(EnemyAIAttackCollider Agressor, bool agressorOnRight)
    {

    }
}
