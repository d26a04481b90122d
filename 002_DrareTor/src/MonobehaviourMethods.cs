using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Delayed and conditional calls, run as coroutines on the given behaviour, so they stop with it.
/// </summary>
public static class MonobehaviourMethods
{
    /// <summary>
    /// Calls after the given seconds of scaled time.
    /// </summary>
    public static void DelayedCall(MonoBehaviour behaviour, Action call, float seconds)
    {
        behaviour.StartCoroutine(CallAfter(new WaitForSeconds(seconds), call));
    }

    /// <summary>
    /// Calls after the given seconds of real time, so the call also comes while the time scale is 0.
    /// </summary>
    public static void DelayedCallRealTime(MonoBehaviour behaviour, Action call, float seconds)
    {
        behaviour.StartCoroutine(CallAfter(new WaitForSecondsRealtime(seconds), call));
    }

    /// <summary>
    /// Runs call at once, waits until clause is true, then runs callBack.
    /// </summary>
    public static void CallWaitClausuleAndCallBack(MonoBehaviour behaviour, Action call, Func<bool> clause, Action callBack)
    {
        call();
        behaviour.StartCoroutine(CallAfter(new WaitUntil(clause), callBack));
    }

    static IEnumerator CallAfter(object wait, Action call)
    {
        yield return wait;
        call();
    }
}
