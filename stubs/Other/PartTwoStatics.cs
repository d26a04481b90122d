// Stand-in support: resets the static state of the components/UI/other stand-ins (called by Host.Reset).
using UnityEngine;

internal static class PartTwoStatics
{
    public static void Reset()
    {
        Purchaser.instance = new Purchaser();
        AdmobManager.instance = new AdmobManager();
        Gizmos.color = Color.white;
    }
}
