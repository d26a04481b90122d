using UnityEngine;

public static class TimeUtility
{
    /// <summary>
    /// Whole seconds as "m:ss", e.g. 75.3 gives "1:15".
    /// </summary>
    public static string FormatSeconds(float seconds)
    {
        int total = Mathf.FloorToInt(seconds);
        return (total / 60) + ":" + (total % 60).ToString("00");
    }

    /// <summary>
    /// Seconds with hundredths as "mm:ss.ff", e.g. 75.3 gives "01:15.30".
    /// </summary>
    public static string FormatSeconds2(float seconds)
    {
        int hundredths = Mathf.RoundToInt(seconds * 100);
        return (hundredths / 6000).ToString("00") + ":" + (hundredths / 100 % 60).ToString("00") + "." + (hundredths % 100).ToString("00");
    }
}
