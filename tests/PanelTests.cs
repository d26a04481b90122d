/*
 * Exercises the callable panel system and the menus built on it: shop, skills, pause map, retry,
 * config reset, score, dialogs, level selector and loading screen. Each test builds minimal scenes
 * with Stage, registers scene names with Host, and advances frames or seconds. Panels are looked
 * up by unique name in CallablePanel.registredPanels. OpenedPanels, Time.timeScale and the
 * camera's framing component are checked together, because opening a pausing panel is expected to
 * stop time and framing, and closing the last one to restore both. Scene changes are verified
 * through the active scene's name once enough time has passed for the transition.
 */
using DrareTor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PanelTests : WorldTest
    {
        public PanelTests()
        {
            // Every test gets the dialog prefab and a LevelSelector scene registered at index 9,
            // which the retry, score and selector tests expect to reach by name.
            Stage.DialogPrefab();
            Host.RegisterScene("LevelSelector", null, 9);
        }

        /// <summary>
        /// The cast fails if the registered panel is of another type. The pause test calls it again
        /// after a reload to get the new scene's instance.
        /// </summary>
        static T Registered<T>(string name) where T : CallablePanel => (T)CallablePanel.registredPanels[name];

        static string Active => SceneManager.GetActiveScene().name;

        /// <summary>
        /// Reports whether the manager camera's framing component is enabled; the tests expect it
        /// off while a pausing panel is open.
        /// </summary>
        static bool Framing => GameManager.instance.Camera.GetCinemachineComponent<CinemachineFramingTransposerPlus>().enabled;

        [Fact]
        public void CallPanelButtonOpensAPanelThatPausesDarkensSlidesAndClosesBack()
        {
            CallablePanel a = null, b = null, c = null, twin = null;
            CallPanel button = null;
            Host.Build(() =>
            {
                Stage.Audio();
                Stage.Manager();
                var canvas = Stage.Canvas().transform;
                // Shop and its twin share the unique name Shop. After one frame the twin must be
                // destroyed and Shop left inactive until called.
                a = Stage.Panel<GemShop>(canvas, "Shop");
                twin = Stage.Panel<Shop>(canvas, "Shop");
                b = Stage.Panel<SkillPanel>(canvas, "Skills", true);
                c = Stage.Panel<CallablePanel>(canvas, "Map");
                button = Stage.Ui("Button", canvas).AddComponent<CallPanel>();
                button.UniqueIDToCall = "Shop";
                button.sfx = new AudioClip("click", 0.1f);
            });
            Host.Step();
            Assert.True(!a.gameObject.activeSelf && twin == null);

            // A single press must pause time, disable framing and play the click sound. Half a
            // second later the panel has slid to the anchor origin and the darkener's image alpha
            // is 0.6.
            button.OnPointerDown(null);
            Assert.False(Time.timeScale > 0 || Framing);
            Assert.Contains(button.sfx, AudioSingleton.instance.sfxChannel.Played);
            Host.StepSeconds(0.5f);
            Assert.Equal(Vector2.zero, a.rectTransform.anchoredPosition);
            Assert.Equal(0.6f, Object.FindObjectOfType<ScreenDarker>().GetComponent<Image>().color.a, 3);

            // Switching leaves only Skills open. Shop slides back to PanelSlideFrom, and time and
            // framing stay off because a panel is still open.
            a.CloseThisPanelAndOpenSpecifiedPanel("Skills");
            Assert.Single(CallablePanel.OpenedPanels, b);
            Host.StepSeconds(0.5f);
            Assert.True(Time.timeScale == 0 && !Framing && a.rectTransform.anchoredPosition == a.PanelSlideFrom);

            // Opening Map through CloseAll destroys Skills. Closing Map, the last open panel, must
            // restore time scale 1 and framing and remove the darkener. With PauseScene cleared,
            // Call leaves time running.
            b.CloseAllPanelsAndOpenSpecifiedPanel("Map");
            Host.StepSeconds(0.5f);
            Assert.True(b == null && !Framing);
            Assert.Single(CallablePanel.OpenedPanels, c);
            CallablePanel.Close("Map");
            Host.StepSeconds(1);
            Assert.True(Time.timeScale == 1 && Framing);
            Assert.Null(Object.FindObjectOfType<ScreenDarker>());
            c.PauseScene = false;
            c.Call();
            Assert.True(Time.timeScale == 1 && !c.PauseScene);
        }

        [Fact]
        public void DisplayDialogRunsTheChosenCallbackClosesAndIsReplacedUnderItsUniqueName()
        {
            Stage.Manager();
            var canvas = Stage.Canvas();
            int yes = 0, no = 0;
            // With both callbacks the dialog shows Yes and No and hides OK. Yes must run only the
            // yes callback, and half a second later the dialog is gone with time and framing
            // restored.
            MenuUtility.DisplayDialog("Sure?", () => yes++, () => no++, canvas);
            var dialog = Stage.Dialog();
            Assert.True(dialog.messageText.text == "Sure?" && dialog.YesButton.activeSelf && dialog.NoButton.activeSelf && !dialog.OKButton.activeSelf);
            dialog.Yes();
            Host.StepSeconds(0.5f);
            Assert.Equal((1, 0), (yes, no));
            Assert.True(dialog == null);
            Assert.True(Time.timeScale == 1 && Framing);

            // Without callbacks only OK shows. A second dialog under the same unique name "note"
            // must destroy the first within a frame, and its No runs the newly passed callback,
            // bringing no to 1.
            MenuUtility.DisplayDialog("Hi", null, null, canvas, "note");
            var first = Stage.Dialog();
            Assert.True(first.OKButton.activeSelf && !first.YesButton.activeSelf);
            MenuUtility.DisplayDialog("Again", null, () => no++, canvas, "note");
            Host.Step();
            Assert.True(first == null);
            Stage.Dialog().No();
            Assert.Equal((1, 1), (yes, no));
        }

        [Fact]
        public void PausePanelShowsTheExploredMapAndItsLoadSceneSavesGemsAndReloads()
        {
            // Starts with 2 saved gems. The tilemap has cells at (0,0) and (19,9), and white is
            // the covered shadow colour.
            PlayerPrefs.SetInt("Gem", 2);
            LevelMap map = null;
            Stage.Scene("Level", canvas =>
            {
                Stage.Player(new Vector3(2.5f, 2.5f));
                var grid = new GameObject("Grid").AddComponent<Tilemap>();
                grid.SetTile(new Vector3Int(0, 0, 0), new Tile());
                grid.SetTile(new Vector3Int(19, 9, 0), new Tile());
                map = Stage.Ui("Map", canvas).AddComponent<LevelMap>();
                map.MainTilemap = grid;
                map.MapImageUI = map.ShadowOverMapUI = map.gameObject.AddComponent<Image>();
                map.ShadowMapColor = Color.white;
                map.ViewSpaceSize = new Vector2Int(4, 4);
                Stage.Panel<PausePanel>(canvas, "Pause").levelMap = map;
            });
            Host.LoadScene("Level");
            Host.Step(2);
            var shadow = map.ShadowMapTexture;
            // Before the pause panel is called, pixel (1,1) is still covered. Calling it must
            // clear that pixel's alpha near the player while the distant pixel (15,8) stays white.
            Assert.Equal(Color.white, shadow.GetPixel(1, 1));
            CallablePanel.CallPanel("Pause");
            Assert.Equal(0, shadow.GetPixel(1, 1).a);
            Assert.Equal(Color.white, shadow.GetPixel(15, 8));

            var pause = Registered<PausePanel>("Pause");
            // The 3 gems gained in play must be saved on top of the stored 2, giving 5. After 1.1
            // s the old panel is destroyed, a fresh Pause is registered and time runs again.
            GemCounter.Instance.Add(3);
            pause.LoadScene("");
            Assert.Equal(5, PlayerPrefs.GetInt("Gem"));
            Host.StepSeconds(1.1f);
            Assert.True(pause == null && Registered<PausePanel>("Pause") != null && Time.timeScale == 1);
        }

        [Theory]
        [InlineData(false, "Level")]
        [InlineData(true, "LevelSelector")]
        public void RetryPanelDiscardsTheAttemptsGoldThenReloadsOrExits(bool exit, string scene)
        {
            // 10 gold is stored before the attempt; the 5 earned during it must be dropped.
            PlayerPrefs.SetInt("Gold", 10);
            Stage.Scene("Level", canvas => Stage.Panel<RetryPanel>(canvas, "Retry", true));
            Host.LoadScene("Level");
            Host.Step();
            var counter = GoldCounter.instance;
            counter.Add(5);
            CallablePanel.CallPanel("Retry");
            // Each data row picks one action: reload must end in Level and exit in LevelSelector.
            var retry = Registered<RetryPanel>("Retry");
            (exit ? (System.Action)retry.ExitToLevelSelector : retry.ReloadScene)();
            // The counter is back to 10 right after the call. After 0.6 s the target scene is
            // active and the old counter destroyed, with time at 1.
            Assert.Equal(10, GoldCounter.Value);
            Host.StepSeconds(0.6f);
            Assert.Equal(scene, Active);
            Assert.True(counter == null && Time.timeScale == 1);
        }

        [Fact]
        public void ConfigResetDataAsksThenDeletesAllDataResetsCountersAndLoadsSceneZero()
        {
            // Menu is registered at index 0, the scene a confirmed reset must load.
            Host.RegisterScene("Menu", null, 0);
            PlayerPrefs.SetInt("Gold", 50);
            PlayerPrefs.SetInt("Level1", 1);
            Stage.Scene("Options", canvas =>
            {
                Stage.Panel<ConfigPanel>(canvas, "Config");
                var confirm = Stage.Panel<ConfirmationPanel>(canvas, "Confirm");
                confirm.titleText = Stage.Text(confirm.transform);
                confirm.messageText = Stage.Text(confirm.transform);
            });
            Host.LoadScene("Options");
            Host.Step();
            CallablePanel.CallPanel("Config");
            var config = Registered<ConfigPanel>("Config");
            var ask = ConfirmationPanel.instance;
            // The first reset shows the confirmation titled "Delete Data!" and slides Config out
            // to PanelSlideFrom. No slides it back and keeps the saved keys.
            config.ResetData();
            Host.StepSeconds(0.5f);
            Assert.Equal("Delete Data!", ask.titleText.text);
            Assert.Equal(config.PanelSlideFrom, config.rectTransform.anchoredPosition);
            ask.No();
            Host.StepSeconds(0.5f);
            Assert.True(config.rectTransform.anchoredPosition == Vector2.zero && PlayerPrefs.HasKey("Level1"));

            config.ResetData();
            var gems = GemCounter.Instance;
            // Yes must delete the keys at once, set GoldCounter.Value to 0 and the gem counter's
            // _Value to -1; one frame later Menu is active.
            ask.Yes();
            Assert.Equal((false, 0f, -1f), (PlayerPrefs.HasKey("Gold"), GoldCounter.Value, gems._Value));
            Host.Step();
            Assert.Equal("Menu", Active);
        }

        [Theory]
        [InlineData(true, "LevelSelector")]
        [InlineData(false, "Level1")]
        public void ScorePanelShowsTheScoreSavesTheLevelsCompletionAndLeaves(bool exit, string scene)
        {
            // Stores 10 gold. The scene holds one of two chests found, a puppy count of 3, and a
            // pause button that the panel must disable while it is shown.
            PlayerPrefs.SetInt("Gold", 10);
            ScorePanel score = null;
            Button pause = null;
            Stage.Scene("Level1", canvas =>
            {
                Stage.Text(canvas).gameObject.AddComponent<RecordCounter>().text = Stage.Text(canvas);
                var chests = new GameObject("Chests").AddComponent<ChestCounter>();
                chests.ChestsFound = new[] { Stage.Ui("C1", canvas).AddComponent<Image>(), Stage.Ui("C2", canvas).AddComponent<Image>() };
                chests.chestCount = 1;
                Stage.Text(canvas).gameObject.AddComponent<PuppyCounter>().Value = 3;
                pause = Stage.Ui("Pause", canvas).AddComponent<Button>();
                pause.gameObject.AddComponent<Image>();
                score = Stage.Ui("Score", canvas).AddComponent<ScorePanel>();
                score.rectTransform = (RectTransform)score.transform;
                score.buttonsToDisable = new[] { (RectTransform)pause.transform };
                score.StarShineSFX = new AudioClip("shine", 0.2f);
                // Fills every public Text or CanvasGroup field of ScorePanel with a new UI child
                // named after the field, so each readout and star exists.
                foreach (var f in typeof(ScorePanel).GetFields())
                {
                    if (f.FieldType == typeof(Text) || f.FieldType == typeof(CanvasGroup))
                    {
                        f.SetValue(score, Stage.Ui(f.Name, score.transform).AddComponent(f.FieldType));
                    }
                }
            });
            Host.LoadScene("Level1");
            // 61.1 s of play makes the time readout "1:01".
            Host.StepSeconds(61.1f);
            var panel = score;
            var completed = 0;
            ScorePanel.instance.OnLevelCompleted += () => completed++;
            // After 6 s with the panel open, saved gold must be 10 + 25 = 35, the gem count 1 and
            // Level1 set to 1, and OnLevelCompleted must have fired once. Two stars are lit, and
            // the sfx channel has played two clips.
            GoldCounter.instance.Add(25);
            GemCounter.Instance.Add(1);
            panel.CallPanel();
            Assert.False(pause.interactable || pause.GetComponent<Image>().raycastTarget);
            Host.StepSeconds(6);
            Assert.Equal(Vector2.zero, panel.rectTransform.anchoredPosition);
            Assert.Equal(("1:01", "1/2", "3/3", "25"), (panel._TimeCounter.text, panel._ChestCounter.text, panel._BabyDogCounter.text, panel._GoldCounter.text));
            Assert.Equal((1f, 1f, 0f, 2), (panel.Star1.alpha, panel.Star2.alpha, panel.Star3.alpha, AudioSingleton.instance.sfxChannel.Played.Count));
            Assert.Equal((35, 1, 1, 1), (PlayerPrefs.GetInt("Gold"), PlayerPrefs.GetInt("Gem"), PlayerPrefs.GetInt("Level1"), completed));

            (exit ? (System.Action)panel.Exit : panel.Replay)();
            Host.StepSeconds(1.1f);
            // After either action and 1.1 s, the data row's scene is active and the panel
            // destroyed.
            Assert.Equal(scene, Active);
            Assert.True(panel == null);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LevelSelectorFadesAndTheLoadingScreenLoadsAsynchronouslyIntoLevels(bool async)
        {
            // Level1 is registered without an index.
            Host.RegisterScene("Level1", null);
            Stage.Audio();
            var selector = new GameObject("Selector").AddComponent<LevelSelector>();
            selector.Sfx = new AudioClip("go", 0.3f);
            var loading = selector.gameObject.AddComponent<LoadingScreenControl>();
            loading.loadingScreenObj = new GameObject("Screen");
            loading.loadingScreenObj.SetActive(false);
            loading.slider = loading.loadingScreenObj.AddComponent<Slider>();
            // LoadScreen must show the loading object with the slider at 1 straight away. The
            // other branch must play the selector's sound and wait 0.7 s. In both cases Level1
            // becomes active only after three more frames.
            if (async)
            {
                loading.LoadScreen("Level1");
                Assert.True(loading.loadingScreenObj.activeSelf && loading.slider.value == 1);
            }
            else
            {
                selector.LoadScene("Level1");
                Assert.Contains(selector.Sfx, AudioSingleton.instance.sfxChannel.Played);
                Host.StepSeconds(0.7f);
            }
            Assert.Equal("", Active);
            Host.Step(3);
            Assert.Equal("Level1", Active);
        }

        [Fact]
        public void RateUsOpensTheStorePage()
        {
            // OpenRate must open a store page; the assertion checks the prefix of the last URL the
            // host recorded.
            new GameObject("Rate").AddComponent<RateUs>().OpenRate();
            Assert.StartsWith("market://details?id=valtezo.com.awesomedogs", Application.LastOpenedUrl);
        }
    }
}
