using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A method without arguments, named in Method, to call on Target. A GameObject target gets it as a
/// message for all its scripts; any other target runs its own method.
/// </summary>
[Serializable]
public class CallFunction
{
    public UnityEngine.Object Target;
    public string Method;

    public void Call(bool log)
    {
        if (log)
        {
            Debug.Log("CallFunction: " + Target.name + "." + Method + "()");
        }

        GameObject targetObject = Target as GameObject;
        if (targetObject != null)
        {
            targetObject.SendMessage(Method);
        }
        else
        {
            Target.GetType().GetMethod(Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(Target, null);
        }
    }

    public static void CallAll(CallFunction[] calls, bool log)
    {
        foreach (CallFunction call in calls)
        {
            call.Call(log);
        }
    }
}
