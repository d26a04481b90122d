/*
 * Keeps a static registry of UI panels keyed by UniqueName, so code can open or close them by
 * name, and a list of the panels currently open. Each named panel registers itself in Awake and
 * then hides. Call shows the panel on top, can darken the screen, freeze time and disable the
 * camera framing component, then slides it in from PanelSlideFrom. Close reverses these steps and
 * removes the panel from the open list, and may destroy it. Waiting stays set until a delayed
 * callback fires after the slide.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using DrareTor;
using UnityEngine;

public class CallablePanel : MonoBehaviour
{
    public static CallablePanel _instance;
    public static IDictionary<string, CallablePanel> registredPanels;
    public static List<CallablePanel> OpenedPanels;

    public Vector2 PanelSlideFrom = new Vector2(0, -630);

    public float slideSpeed = 0.3f;

    /// <summary>
    /// Time of the last ResetRegisters. Awake prunes stale entries whenever the current time
    /// differs from it.
    /// </summary>
    public static float LastStart;
    [GetComponentHere(true, true)]
    public RectTransform rectTransform;
    public bool PauseScene = true;
    public bool DestroyOnClose = true;
    public bool GoDarker = true;
    [ReadOnlyInPlayMode]
    public bool Waiting;
    [ReadOnlyInPlayMode]
    public bool Closing;

    public string UniqueName;
    private ScreenDarker screenDarker;

    [System.NonSerialized]
    public string PanelToReturn;

    /// <summary>
    /// Lets ClearRegisters run at most once for each Time.time value.
    /// </summary>
    static float LastClear;

    #region public static
    public static void ResetRegisters()
    {
        print("Resentando registro de paineis");
        registredPanels = new Dictionary<string, CallablePanel>();
        OpenedPanels = new List<CallablePanel>();
        LastStart = Time.time;
    }

    public static void ClearRegisters()
    {
        // Every panel waking in the same frame sees the same Time.time, so pruning happens once
        // per frame.
        if(Time.time == LastClear)
        {
            return;
        }

        print("Limpando registros de paineis de cenas antigas");
        IDictionary<string, CallablePanel> AuxRegisters = new Dictionary<string, CallablePanel>();

        foreach (var item in registredPanels)
        {
            // Destroyed panels compare equal to null through Unity's overloaded equality, so only
            // live panels are copied.
            if (item.Value != null)
            {
                AuxRegisters.Add(item.Key, item.Value);
            }
        }

        registredPanels = AuxRegisters;

        for (int i = 0; i < OpenedPanels.Count; i++)
        {
            if(OpenedPanels[i] == null)
            {
                OpenedPanels.RemoveAt(i);
                // Steps back so the element shifted into index i by RemoveAt is also checked.
                i--;
            }
        }

        LastClear = Time.time;
    }
    #endregion

    public virtual void Awake()
    {
        // Unnamed panels are never registered and stay active, because this return also skips the
        // SetActive(false) below.
        if (UniqueName == string.Empty)
        {
            return;
        }

        if (registredPanels == null)
        {
            registredPanels = new Dictionary<string, CallablePanel>();
            OpenedPanels = new List<CallablePanel>();
        }

        if (LastStart != Time.time)
        {
            print(gameObject.name);
            ClearRegisters();
        }

        if (UniqueName != string.Empty)
        {
            if (!registredPanels.ContainsKey(UniqueName))
            {
                registredPanels.Add(UniqueName, this);
            }
            else
            {
                print("Há 2 paineis usando o mesmo nome. " + gameObject.name);
                // The first panel to register keeps the name, and any later duplicate is
                // destroyed.
                Destroy(gameObject);
            }
        }

        gameObject.SetActive(false);
    }

    public virtual void Call()
    {
        // Waiting is cleared only by Close's delayed callback. Until then, a panel that is open or
        // still closing ignores further calls.
        if (Waiting)
        {
            return;
        }

        if(OpenedPanels == null)
        {
            OpenedPanels = new List<CallablePanel>();
        }
        OpenedPanels.Add(this);

        gameObject.SetActive(true);
        Waiting = true;

        if (GoDarker)
        {
            screenDarker = ScreenDarker.GoDarken(GetComponentInParent<Canvas>());
        }

        transform.SetAsLastSibling();

        if (PauseScene)
        {
            Time.timeScale = 0;
        }

        if (GameManager.instance != null && GameManager.instance.Camera != null)
        {
            GameManager.instance.Camera.GetCinemachineComponent<CinemachineFramingTransposerPlus>().enabled = false;
        }
        StopAllCoroutines();
        gameObject.SetActive(true);
        SlideIn();
    }

    public static void CallPanel(string UniqueName)
    {
        // Unknown names only log a message. The dictionary exists only after a named panel wakes
        // or ResetRegisters runs.
        if (registredPanels.ContainsKey(UniqueName))
        {
            registredPanels[UniqueName].Call();
        }
        else
        {
            print("Painel cujo nome único é: " + UniqueName + " não funciona pois não está registrado");
        }
    }

    public virtual void CloseThisPanelAndOpenSpecifiedPanel(string _UniqueName)
    {
        Close();
        CallablePanel.CallPanel(_UniqueName);
    }

    public virtual void CallPanelAndWaitToReturn(string _UniqueName)
    {
        CallablePanel.CallPanel(_UniqueName);
    }

    public virtual void CloseAllPanelsAndOpenSpecifiedPanel(string _UniqueName)
    {
        // Iterates backwards because each Close removes its panel from OpenedPanels.
        for (int i = OpenedPanels.Count - 1; i >= 0; i--)
        {
            OpenedPanels[i].Close();
        }

        CallablePanel.CallPanel(_UniqueName);
    }

    protected void SlideIn()
    {
        rectTransform.SlideFromTo(PanelSlideFrom, Vector2.zero, slideSpeed);
    }

    protected void SlideOut()
    {
        rectTransform.SlideFromTo(Vector2.zero, PanelSlideFrom, slideSpeed);
    }

    public virtual void Close()
    {
        Closing = true;
        if (GoDarker)
        {
            screenDarker.GoClear();
        }

        SlideOut();


        if (PauseScene)
        {
            Time.timeScale = 1;
        }

        // Restores the camera framing and clears Waiting and Closing at 1.2 × slideSpeed (0.36 s
        // at 0.3). This runs through CoroutineRunner.Instance rather than this panel, which may be
        // destroyed below.
        MonobehaviourMethods.DelayedCall(CoroutineRunner.Instance, () =>
        {

            if (GameManager.instance != null && GameManager.instance.Camera != null)
            {
                GameManager.instance.Camera.GetCinemachineComponent<CinemachineFramingTransposerPlus>().enabled = true;
            }

            Waiting = false;
            Closing = false;

        }, slideSpeed * 1.2f);

        OpenedPanels.Remove(this);
        if (DestroyOnClose)
        {
            Destroy(gameObject);
        }
    }
    #region public static
    /// <summary>
    /// Names that are not registered are ignored without a message.
    /// </summary>
    public static void Close(string uniqueName)
    {
        if (registredPanels.ContainsKey(uniqueName))
        {
            registredPanels[uniqueName].Close();
        }
    }
    #endregion
}
