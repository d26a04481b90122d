/*
 * Registers this panel under UniqueName in the shared CallablePanel registry during Awake,
 * creating the dictionary and opened-panel list on first use; an empty name skips registration.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

/// <summary>
/// Inteface para usar o shop do pau mandado
/// </summary>
public class Shop : CallablePanel
{
    public override void Awake()
    {
        if (UniqueName == string.Empty)
            return;
        if (registredPanels == null)
        {
            registredPanels = new Dictionary<string, CallablePanel>();
            OpenedPanels = new List<CallablePanel>();
        }
        if (LastStart != Time.time)
            ClearRegisters();
        if (UniqueName != null)
        {
            // A later panel with an already registered name destroys its own GameObject, and the
            // first one stays.
            if (!registredPanels.ContainsKey(UniqueName))
                registredPanels.Add(UniqueName, this);
            else
                Destroy(gameObject);
        }
        else
        {
            print("Há 2 paineis usando o mesmo nome. " + gameObject.name);
        }
    }
}
