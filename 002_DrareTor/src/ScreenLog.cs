using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug lines meant for the screen, each kept until it expires. Lines are only taken while
/// enableCurrentLog is on (the player's controller switches it by its screenLog setting).
/// </summary>
public static class ScreenLog
{
    public class Line
    {
        public string Text;
        public float ExpirationTime;
    }

    public static bool enableCurrentLog = true;
    public static readonly List<Line> Lines = new List<Line>();

    public static void Log(string message, float seconds = 1)
    {
        if (!enableCurrentLog)
        {
            return;
        }
        Lines.RemoveAll(n => n.ExpirationTime < Time.unscaledTime);
        Lines.Add(new Line { Text = message, ExpirationTime = Time.unscaledTime + seconds });
    }
}
