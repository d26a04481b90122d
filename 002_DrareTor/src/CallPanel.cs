/*
 * Opens the registered CallablePanel named UniqueIDToCall when the pointer presses this UI
 * element. It also plays an optional sound effect at the element's position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CallPanel : MonoBehaviour, IPointerDownHandler
{
    public enum mode
    {
        CallNextAndWait,
        CloseThisAndCallNext
    }

    public string UniqueIDToCall = "Pause";


    public AudioClip sfx;
    [Range(0f, 1f)]
    public float volume;

    public void OnPointerDown(PointerEventData eventData)
    {
        CallablePanel.CallPanel(UniqueIDToCall);

        if(sfx != null)
        {
            AudioSingleton.instance.PlaySFX(sfx, transform.position, volume);
        }
    }
}
