/*
 * LoadScreen shows the loading panel and starts an async scene load with activation held back,
 * copying the progress to the slider every frame.
 */
using DrareTor;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreenControl : MonoBehaviour
{
    public GameObject loadingScreenObj;
    public Slider slider;
    AsyncOperation async;

    public void LoadScreen(string scene)
    {

        StartCoroutine(LoadingScreen(scene));
    }

    IEnumerator LoadingScreen(string scene)
    {
        loadingScreenObj.SetActive(true);

        async = SceneManager.LoadSceneAsync(scene);
        async.allowSceneActivation = false;
        while(async.isDone == false)
        {
            slider.value = async.progress;
            // With activation held back, Unity stops progress at 0.9. Reaching that value fills
            // the slider and lets the scene activate, which ends the loop once isDone is true.
            if (async.progress == 0.9f)
            {
                slider.value = 1;
                async.allowSceneActivation = true;
            }
            yield return null;
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
