using UnityEngine;

/// <summary>
/// An instantiated object that wants to know what made it (Boomerang returns to it).
/// </summary>
public interface OriginReferenceInstantiator
{
    void SetOriginReference(Transform origin);
}
