/*
 * Shows freed puppies as a count text and a row of icons, with the total kept in Value.
 */
using UnityEngine;
using DrareTor;
using UnityEngine.UI;
using System;

public class PuppyCounter : MonoBehaviour
{
    [SerializeField]
    public Image[] PuppyIcons;
    public Image[] PuppyEmptyIcons;

    public static PuppyCounter Instance;

    private Text counterText;

    public string Sufix = "/3";
    public int Value;

    void Awake()
    {
        Instance = this;

        counterText = GetComponent<Text>();
        counterText.text = Value.ToString() + Sufix;

        // Filled icons start hidden and transparent; Add reveals them one by one.
        Array.ForEach(PuppyIcons, n => { n.SetAlpha(0);n.enabled = false; });
    }

    public void Add(float value)
    {
        Value += (int)value;
        // The icon index is the new Value minus one: going from 0 to 1 reveals icon 0 and shows
        // 1/3.
        PuppyIcons[Value - 1].enabled = true;
        PuppyIcons[Value - 1].GetComponent<RectTransform>().Pulse(2, 0.3f);
        PuppyIcons[Value - 1].FadeIn(.5f);
        PuppyEmptyIcons[Value - 1].FadeOut(.5f, true);

        counterText.text = Value.ToString() + Sufix;
    }

    public bool Subtract(float value)
    {
        Value -= (int)value;
        // Hides the icon at the new Value, which is the last one Add revealed when value is 1.
        PuppyIcons[Value].enabled = false;
        counterText.text = Value.ToString() + Sufix;
        return false;
    }
}
