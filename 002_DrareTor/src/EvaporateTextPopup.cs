using UnityEngine;

/// <summary>
/// Floating text from a prefab in Resources, named by the caller.
/// </summary>
public static class EvaporateTextPopup
{
    public static void Create(string prefabName, Vector3 position, string message)
    {
        TextPopUp.Create((GameObject)FileUtility.LoadFile(prefabName), position, message);
    }
}
