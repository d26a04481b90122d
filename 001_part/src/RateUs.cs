using UnityEngine;

public class RateUs : MonoBehaviour {
    // Use this for initialization
    void Start () {
    }
    // Update is called once per frame
    void Update () {
    }

    public void OpenRate() {
        // The market scheme is handled by the store app, not a browser page.
        Application.OpenURL("market://details?id=valtezo.com.awesomedogs/");
    }
}
