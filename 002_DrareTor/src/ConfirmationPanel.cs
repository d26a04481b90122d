using System;
using UnityEngine.UI;

/// <summary>
/// Panel that asks a yes/no question. Each answer runs its callback, then the panel closes unless
/// the callback already closed it (ConfigPanel passes Close as its No).
/// </summary>
public class ConfirmationPanel : CallablePanel
{
    public static ConfirmationPanel instance;

    public Text titleText;
    public Text messageText;

    Action YesCallBack;
    Action NoCallBack;

    public override void Awake()
    {
        instance = this;
        base.Awake();
    }

    public static void Ask(string title, string message, Action yes, Action no)
    {
        instance.titleText.text = title;
        instance.messageText.text = message;
        instance.YesCallBack = yes;
        instance.NoCallBack = no;
        instance.Call();
    }

    public void Yes()
    {
        Answer(YesCallBack);
    }

    public void No()
    {
        Answer(NoCallBack);
    }

    void Answer(Action callBack)
    {
        if (callBack != null)
        {
            callBack();
        }
        if (!Closing)
        {
            Close();
        }
    }
}
