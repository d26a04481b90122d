using UnityEngine;

public static class FileUtility
{
    /// <summary>
    /// Loads the asset of that name from Resources, or null when there is none.
    /// </summary>
    public static Object LoadFile(string name)
    {
        return Resources.Load(name);
    }
}
