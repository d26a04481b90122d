using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Floating text: rises and fades out, then is deactivated so the pool can reuse it. Create adds
/// this behaviour to the popup when its prefab has none.
/// </summary>
public class TextPopUp : MonoBehaviour
{
    public float LifeTime = 1f;
    public float RiseSpeed = 1f;

    Text text;
    float startTime;

    public static void Create(GameObject prefab, Vector3 position, string message)
    {
        GameObject popup = UniversalObjectPooling.PooledInstantiate(prefab, position, Quaternion.identity);
        TextPopUp textPopUp = popup.GetComponent<TextPopUp>();
        if (textPopUp == null)
        {
            textPopUp = popup.AddComponent<TextPopUp>();
        }
        textPopUp.Show(message);
    }

    void Show(string message)
    {
        startTime = Time.time;
        text = GetComponentInChildren<Text>();
        if (text != null)
        {
            text.text = message;
            text.SetAlpha(1);
        }
    }

    void Update()
    {
        transform.position += Vector3.up * RiseSpeed * Time.deltaTime;
        float t = (Time.time - startTime) / LifeTime;
        if (text != null)
        {
            text.SetAlpha(1 - t);
        }
        if (t >= 1)
        {
            gameObject.SetActive(false);
        }
    }
}
