using System;
using UnityEngine;

/// <summary>
/// A bool that holds a value for some seconds and is false afterwards. Example: set(true, 0.2f)
/// reads true for 0.2 s.
/// </summary>
[Serializable]
public struct TempBool
{
    bool value;
    float expireTime;

    public void set(bool value, float seconds)
    {
        this.value = value;
        expireTime = Time.time + seconds;
    }

    public static implicit operator bool(TempBool tempBool)
    {
        return tempBool.value && Time.time < tempBool.expireTime;
    }
}
