using System;
using UnityEngine;

/// <summary>
/// A box relative to a character (mirrored when it faces left) that fires while something on
/// TargetLayer overlaps it. Negate fires on no overlap instead.
/// </summary>
[Serializable]
public class TriggerBox
{
    public Bounds Bounds;
    public Color TriggerColor = Color.red;
    public LayerMask TargetLayer;
    public bool Negate;
}
