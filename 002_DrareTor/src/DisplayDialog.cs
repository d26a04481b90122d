/*
 * Shows a message panel with either Yes and No buttons or a lone OK button, depending on whether
 * any callback is supplied. Initialize must run first: it registers the panel by UniqueName,
 * closing any earlier panel under that name, and stores the callbacks. Yes and No then invoke
 * their stored callback, if any, before closing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class DisplayDialog : CallablePanel
{
    public delegate void GenericMethod();

    public Text messageText;
    public GameObject YesButton;
    public GameObject NoButton;
    public GameObject OKButton;

    GenericMethod NoCallBack;
    GenericMethod YesCallBack;
    public void Initialize(string message, GenericMethod NoCallBack, GenericMethod YesCallBack)
    {
        // An empty UniqueName skips registration, so several unnamed dialogs can be open at once.
        if (UniqueName != string.Empty)
        {
            if (!registredPanels.ContainsKey(UniqueName))
            {
                registredPanels.Add(UniqueName, this);
            }
            else
            {
                if (UniqueName != string.Empty)
                {
                    registredPanels[UniqueName].Close();
                    registredPanels.Remove(UniqueName);
                    registredPanels.Add(UniqueName, this);
                    print("Cancelando display dialog. " + UniqueName);
                }

            }
        }
        messageText.text = message;
        this.NoCallBack = NoCallBack;
        this.YesCallBack = YesCallBack;
        // Two null callbacks give an OK-only dialog; one non-null callback is enough to show both
        // Yes and No.
        if (NoCallBack == null && YesCallBack == null)
        {
            YesButton.SetActive(false);
            NoButton.SetActive(false);
            OKButton.SetActive(true);
        }
        else
        {
            YesButton.SetActive(true);
            NoButton.SetActive(true);
            OKButton.SetActive(false);
        }
    }
    public void Yes()
    {
        if (YesCallBack != null)
        {
            YesCallBack();
        }
        Close();
    }
    public void No()
    {
        if (NoCallBack != null)
        {
            NoCallBack();
        }
        Close();
    }
}
