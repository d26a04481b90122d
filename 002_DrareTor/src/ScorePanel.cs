/*
 * End-of-level results panel. CallPanel must run first: it darkens the screen, records elapsed
 * level time, disables the given buttons, hides every text and star, and starts FadeIn. FadeIn
 * slides the panel into place and chains ShowPanelInformations, which saves progress, shows stars
 * and reveals the counters. Exit slides the panel away and loads exitScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

/// <summary>
/// Mostra simbolos informando ao jogador o que falta para ele completar o nivel.
/// </summary>
public class ScorePanel : MonoBehaviour
{
    public static ScorePanel instance;
    private static ScorePanel Instance;
    [GetComponentHere(true, true)]
    public RectTransform rectTransform;
    public RectTransform[] buttonsToDisable;
    public Text TimeLabel;
    public Text _TimeCounter;
    private float TimeElapsed;
    public Text GoldLabel;
    public Text _GoldCounter;
    public Text ChestLabel;
    public Text _ChestCounter;
    public Text BabyDogLabel;
    public Text _BabyDogCounter;
    public CanvasGroup Star1;
    public CanvasGroup Star2;
    public CanvasGroup Star3;
    public float FadeTime = 1f;
    private ScreenDarker screenDarker;
    [ReadOnlyInPlayMode]
    public bool Waiting;
    public string exitScene = "LevelSelector";
    public AudioClip StarShineSFX;

    void Start()
    {
        // Start runs once, so the object must be active when the scene loads for instance to be
        // set; it then hides itself until CallPanel reactivates it.
        instance = this;
        gameObject.SetActive(false);
        print("TEMPO: " + Time.time);
    }

    public void CallPanel()
    {
        // Stops any fade still running so a repeated call restarts the sequence from the hidden
        // state.
        StopAllCoroutines();
        gameObject.SetActive(true);
        screenDarker = ScreenDarker.GoDarken(GetComponentInParent<Canvas>());
        transform.SetAsLastSibling();
        TimeElapsed = Time.time - DrareTor.GameManager.instance.LevelStartTime;
        RecordCounter.instance.CheckToUpdateRecord();
        if (buttonsToDisable != null)
        {
            Array.ForEach(buttonsToDisable, n => { if (n != null) { n.GetComponent<Image>().raycastTarget = false; } });
            Array.ForEach(buttonsToDisable, n => { if (n != null) { n.GetComponent<Button>().interactable = false; } });
        }
        TimeLabel.SetAlpha(0);
        _TimeCounter.SetAlpha(0);
        GoldLabel.SetAlpha(0);
        _GoldCounter.SetAlpha(0);
        ChestLabel.SetAlpha(0);
        _ChestCounter.SetAlpha(0);
        BabyDogLabel.SetAlpha(0);
        _BabyDogCounter.SetAlpha(0);
        Star1.alpha = 0;
        Star2.alpha = 0;
        Star3.alpha = 0;
        StartCoroutine(FadeIn());
    }

    public void Exit()
    {
        StartCoroutine(FadeOut());
        // Time.timeScale persists across scene loads, so it is restored to 1 here; FadeOut has
        // already run up to its first yield by then.
        Time.timeScale = 1f;
        exitScene.LoadSceneWithFades(1f);
    }

    //ANIMATION
    /// <summary>
    /// Faz as coisinhas descer
    /// </summary>
    public IEnumerator FadeIn()
    {
        Waiting = true;
        rectTransform.anchoredPosition = new Vector2(0, -630);
        float t = 0;
        while (t < FadeTime)
        {
            // t grows by a fixed 0.016 per frame, so FadeTime 1 takes about 63 frames at any frame
            // rate; lerping from the current position eases the slide out, and the last step
            // reaches zero exactly.
            t += 0.016f;
            rectTransform.anchoredPosition = Vector2.Lerp(rectTransform.anchoredPosition, Vector2.zero, t / FadeTime);
            yield return new WaitForEndOfFrame();
        }
        StartCoroutine(ShowPanelInformations());
    }

    /// <summary>
    /// Mostra as coisinhas na tela
    /// </summary>
    public IEnumerator ShowPanelInformations()
    {
        Waiting = true;
        float startGoldTemp = GoldCounter.startValue;
        ApplyCompletion();

        int chestsCollected = ChestCounter.instance.chestCount;
        int totalChests = 2;
        int babyDogCollecteds = PuppyCounter.Instance.Value;
        int totalBabyDogs = 3;

        _ChestCounter.text = chestsCollected + "/" + totalChests;
        _BabyDogCounter.text = babyDogCollecteds + "/" + totalBabyDogs;
        // The average of the chest and puppy fractions. Example: 1/2 chests and 3/3 puppies give
        // (0.5 + 1) * 0.5 = 0.75, enough for two stars but not 0.9; with counts within the totals,
        // only 2/2 and 3/3 earn the third.
        float chestsCompletion = ((float)chestsCollected / (float)totalChests + (float)babyDogCollecteds / (float)totalBabyDogs) * 0.5f;

        print("1 " + chestsCompletion);
        if (chestsCompletion > 0.3f)
        {
            Star1.Pulse(2, 0.3f);
            if (StarShineSFX != null)
                AudioSingleton.instance.PlaySFX(StarShineSFX, transform.position);
            // Each star's fade is awaited, so stars appear in turn, and the nested thresholds mean
            // a later star never shows without the earlier ones.
            yield return Star1.FadeIn(0.3f);
        }
        if (chestsCompletion > 0.6f)
        {
            Star2.Pulse(2, 0.3f);
            if (StarShineSFX != null)
                AudioSingleton.instance.PlaySFX(StarShineSFX, transform.position);
            yield return Star2.FadeIn(0.3f);
        }

        if (chestsCompletion > 0.9f)
        {
            Star3.Pulse(2, 0.3f);
            if (StarShineSFX != null)
                AudioSingleton.instance.PlaySFX(StarShineSFX, transform.position);
            yield return Star3.FadeIn(0.3f);

        }
        _TimeCounter.text = TimeUtility.FormatSeconds(TimeElapsed);

        _TimeCounter.FadeIn(0.3f);
        yield return TimeLabel.FadeIn(0.3f);

        _ChestCounter.FadeIn(0.3f);
        yield return ChestLabel.FadeIn(0.3f);

        _BabyDogCounter.FadeIn(0.3f);
        yield return BabyDogLabel.FadeIn(0.3f);

        _GoldCounter.FadeIn(0.3f);
        GoldLabel.FadeIn(0.3f);
        float t = 0, time = 1;
        while (t < time)
        {
            // Unscaled time keeps this running at timeScale 0. Over one second it counts from 0 to
            // the gold gained; starting at 100 and ending at 160, the midpoint shows 30, printed
            // as a whole number.
            t += Time.unscaledDeltaTime;
            _GoldCounter.text = Mathf.Lerp(0, GoldCounter.Value - startGoldTemp, t / time).ToString("0.");
            yield return new WaitForEndOfFrame();
        }
    }

    //CORE
    private void ApplyCompletion()
    {
        // Saves gold and gems, stores 1 under the active scene's name in PlayerPrefs to mark the
        // level complete, then notifies OnLevelCompleted subscribers.
        GoldCounter.instance.SalvarValueNoRegistro();
        GemCounter.Instance.SalvarValueNoRegistro();
        PlayerPrefs.SetInt(SceneManager.GetActiveScene().name, 1);
        if (OnLevelCompleted != null)
            OnLevelCompleted();
    }

    public delegate void EventHandler();
    public event EventHandler OnLevelCompleted;

    public IEnumerator FadeOut()
    {
        float t = 0;
        while (t < FadeTime)
        {
            t += 0.016f;
            rectTransform.anchoredPosition = Vector2.Lerp(rectTransform.anchoredPosition, new Vector2(0, -630), t / FadeTime);
            yield return new WaitForEndOfFrame();
        }
        // Scaled time, so this wait relies on Exit having reset timeScale; screenDarker comes from
        // CallPanel.
        yield return new WaitForSeconds(1);
        gameObject.SetActive(false);
        screenDarker.GoClear();
    }

    public void Replay()
    {
        SceneManager.GetActiveScene().name.LoadSceneWithFades(1f);
    }
}
