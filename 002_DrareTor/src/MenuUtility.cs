/*
 * MenuUtility offers two static helpers that build a dialog. Each loads "DisplayDialogPrefab"
 * through FileUtility, instantiates it under a parent, names it, sets UniqueName, passes in the
 * message and callbacks, and calls it.
 */
using UnityEngine;

public class MenuUtility : CallablePanel
{
    [System.Obsolete("Use DisplayDialog with canvas argument instead")]
    public static void DisplayDialog(string message, DisplayDialog.GenericMethod YesCallBack, DisplayDialog.GenericMethod NoCallBack, Transform Parent, string uniqueName = "")
    {
        print("DisplayDialog()");

        GameObject loadPrefab = (GameObject)FileUtility.LoadFile("DisplayDialogPrefab");
        GameObject newDD = Instantiate(loadPrefab, Parent);
        newDD.name = "newDisplayDialog";
        DisplayDialog dD = newDD.GetComponent<DisplayDialog>();
        dD.UniqueName = uniqueName;
        // Initialize takes the no callback before the yes callback, so the order is swapped from
        // this method's parameters.
        dD.Initialize(message, NoCallBack, YesCallBack);
        dD.Call();
    }

    public static void DisplayDialog(string message, DisplayDialog.GenericMethod YesCallBack, DisplayDialog.GenericMethod NoCallBack, Canvas canvas, string uniqueName = "")
    {
        print("DisplayDialog()");

        GameObject loadPrefab = (GameObject)FileUtility.LoadFile("DisplayDialogPrefab");
        GameObject newDD = Instantiate(loadPrefab, canvas.transform);
        newDD.name = "newDisplayDialog";
        DisplayDialog dD = newDD.GetComponent<DisplayDialog>();
        dD.UniqueName = uniqueName;
        dD.Initialize(message, NoCallBack, YesCallBack);
        dD.Call();
    }
}
