/*
 * MoveAnimation describes one animation move. Play cross-fades to state Name through
 * AnimatorMediator with no transition time, then switches root motion on or off according to
 * useRootMotion.
 */
using DrareTor;
using System;
using UnityEngine;

[Serializable]
public class MoveAnimation
{
    [AnimatorStatesDropdown]
    public string Name;
    [AnimatorGetStateLength("Name")]
    public float duration;
    public bool reset;
    public bool useRootMotion;
    [GetComponentHere(true, true)]
    public CharacterBase AnimatorMediator;
    public bool enable = true;

    public void Play()
    {
        AnimatorMediator.CrossFade(Name, 0);
        if (useRootMotion)
        {
            AnimatorMediator.EnableRootMotion();
        }
        else
        {
            AnimatorMediator.DisableRootMotion();
        }
    }
}
