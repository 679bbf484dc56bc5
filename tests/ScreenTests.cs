/*
 * Drives the game's screens through TestKit and checks what they change: UI, saved data, the audio
 * log, achievements, analytics events, opened URLs and started activities. AnswerByKeyboard is the
 * shared step: it opens a card, gets past the rate-us panel if it appears, types the stored answer
 * and waits for the round screen to return. Several tests mark questions answered directly through
 * QuestionManager, so only the last answer goes through the keyboard. A restart given the same
 * DataPath reads back what the earlier run saved.
 */
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using StandIn;
using Trollpants.CloudOnce;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;
using static Tests.TestKit;

namespace Tests
{
    /// The game's screens, through the scene as host/ builds it.
    public class ScreenTests
    {
        /// <summary>
        /// Read on every use, so after a restart it refers to the instance the singleton returns at
        /// that time.
        /// </summary>
        static QuestionManager Questions { get { return Singleton<QuestionManager>.Instance; } }

        /// Answers a question by typing it, and waits until the game is back on the round screen.
        static void AnswerByKeyboard(TestKit game, string id)
        {
            game.OpenCard(id);
            // Once enough questions are answered, the rate-us panel can come up instead of the
            // card. Declining it and reopening the card reaches the question.
            if (Active("RateUsPanel"))
                game.Do("tap ButtonRateNo").OpenCard(id);
            game.Do("tap ButtonGUESS");
            game.Type(Questions.GetQuestionData(id).answer).Do("tap GUESS");
            // Four seconds cover the right-answer display and the return to the round screen.
            game.Do("wait 4");
        }

        [Fact]
        public void CompletingARoundShowsRoundCompleteUnlocksItsAchievementAndPaysAnAd()
        {
            TestKit game = new TestKit().Start().PickTopic();
            RoundData round = Singleton<RoundManager>.Instance.roundList[0];
            // Every question of round 0 except the first is marked answered, so one keyboard
            // answer completes the round.
            foreach (string id in round.questionList.Skip(1))
                Questions.SetHasBeenAnswered(id, true);
            game.Do("wait 1");
            // One question is still open, so the round is not yet complete.
            Assert.False(Active("RoundCompleteHUD"));
            AnswerByKeyboard(game, round.questionList[0]);
            Assert.True(Active("RoundCompleteHUD"));
            Assert.Contains("MasterAudio: PlaySound Ditty_NameGame3 vol 1", MasterAudio.Log);
            Assert.Contains("CgkI6M23le0JEAIQAQ", Cloud.Achievements.Unlocked);
            game.Do("wait 1");
            int tokens = Singleton<ClueManager>.Instance.GetSaveTokenCount();
            // Mask bit 7 lets RequestAd through. It carries the balance from before the ad pays.
            Singleton<AnalyticsManager>.Instance.SetAnalyticsBitMask(1 << 7);
            game.Do("tap ButtonRoundCompleteExit");
            Assert.Equal(tokens, Analytics.Events.Single(e => e.Name == "RequestAd").Data["TokenCount"]);
            Assert.False(Active("RoundCompleteHUD"));
            // Leaving round complete runs the ad, which adds 5 tokens.
            Assert.Equal(tokens + 5, Singleton<ClueManager>.Instance.GetSaveTokenCount());

            // The last round of a topic shows the final screen.
            foreach (string id in Singleton<RoundManager>.Instance.roundList[1].questionList.Skip(1))
                Questions.SetHasBeenAnswered(id, true);
            // Round 1 is the topic's last round, so completing it the same way shows the
            // final-round screen instead.
            AnswerByKeyboard(game, Singleton<RoundManager>.Instance.roundList[1].questionList[0]);
            Assert.True(Active("FinalRoundCompleteHUD"));
        }

        [Fact]
        public void SettingsAreSavedOnCloseAndRestoredAtStart()
        {
            TestKit game = new TestKit().Start().PickTopic();
            game.Do("tap ButtonSettings");
            Assert.True(Active("SettingsPanel"));
            // The player is signed in at start, so the button offers to sign out.
            Assert.Equal("SIGN OUT", Text("SignInOutText"));
            game.Do("tap ToggleSound");
            game.Do("tap ToggleShadows");
            // Turning shadows off sets the scene light's shadows to none straight away.
            Assert.Equal(LightShadows.None, Object.FindObjectOfType<Light>().shadows);
            game.Do("tap ButtonAchievements");
            Assert.Contains(Engine.Log, l => l.Contains("achievements overlay"));
            game.Do("tap ButtonWebPage");
            Assert.Contains("http://www.studio.example", Application.OpenedURLs);
            game.Do("tap ButtonReplayTutorial");
            // Replaying the tutorial sets its seen count back to 0.
            Assert.Equal(0, PlayerPrefs.GetInt("shownRoundTutorials"));
            game.Do("tap ButtonSignInOut");
            Assert.Equal("SIGN IN", Text("SignInOutText"));
            game.Do("tap ButtonSignInOut");
            Assert.Equal("SIGN OUT", Text("SignInOutText"));
            game.Do("tap ButtonCloseSettings");
            Assert.False(Active("SettingsPanel"));

            // After a restart with the same data, sound and shadows stay off and auto spin keeps
            // its default of on.
            new TestKit(game.DataPath).Start();
            Assert.False(Singleton<SettingsManager>.Instance.bSoundEnabled);
            Assert.False(Find("ToggleShadows").GetComponent<Toggle>().isOn);
            Assert.True(Singleton<SettingsManager>.Instance.autoSpin);
            game.Do("tap ButtonSettings");
            game.Do("tap ButtonResetProgress");
            // Resetting progress deletes the local cloud save file.
            Assert.False(File.Exists(Cloud.Storage.LocalPath));
        }

        [Fact]
        public void AnswersTokensAndSeedComeBackAfterARestartAndSignOutClears()
        {
            TestKit game = new TestKit().Start().PickTopic();
            // Answering 101 and then buying one clue on 102 takes the balance from 20 to 19.
            AnswerByKeyboard(game, "101");
            game.OpenCard("102").Do("tap ButtonClue").Do("tap ButtonClue_0");
            // The shuffle seed is read now so it can be compared after the restart.
            int seed = Singleton<SaveManager>.Instance.randomSeed;

            new TestKit(game.DataPath).Start();
            Assert.True(Questions.HasBeenAnswered("101"));
            Assert.Equal("19", Text("TokenBalance"));
            Assert.Equal(seed, Singleton<SaveManager>.Instance.randomSeed);

            // Signing out drops the saved progress: 101 is unanswered and the balance is 20.
            // Signing back in restores both.
            game.Do("tap ButtonSettings").Do("tap ButtonSignInOut");
            Assert.False(Questions.HasBeenAnswered("101"));
            Assert.Equal("20", Text("TokenBalance"));
            game.Do("tap ButtonSignInOut");
            Assert.True(Questions.HasBeenAnswered("101"));
            Assert.Equal("19", Text("TokenBalance"));
        }

        [Fact]
        public void EscapeStepsBackAndQuitsFromTheRoundScreen()
        {
            TestKit game = new TestKit().Start().PickTopic().OpenCard("101");
            game.Do("tap ButtonGUESS");
            // Escape backs out one mode at a time: Question and Clue each return to View, and View
            // returns to the round.
            game.Do("press Escape");
            Assert.Equal(GameManager.GameMode.View, Mode);
            game.Do("tap ButtonClue");
            game.Do("press Escape");
            Assert.Equal(GameManager.GameMode.View, Mode);
            game.Do("press Escape");
            Assert.Equal(GameManager.GameMode.Round, Mode);

            game.Do("tap ButtonSettings");
            // With a panel open, Escape only closes the panel and raises no quit prompt.
            game.Do("press Escape");
            Assert.False(Active("SettingsPanel"));
            Assert.False(Active("PromptBox"));
            game.Do("tap ButtonGetTokens");
            game.Do("press Escape");
            Assert.False(Active("GetTokensPanel"));

            // Mask 1 lets SessionData through, and the event is posted when the quit is confirmed.
            Singleton<AnalyticsManager>.Instance.SetAnalyticsBitMask(1);
            game.Do("press Escape");
            Assert.Equal("Quit?", Text("PromptTitle"));
            // No cancels the quit, and three seconds later nothing has asked to quit.
            game.Do("tap PromptBoxNo").Do("wait 3");
            Assert.False(Engine.QuitRequested);
            Assert.False(Active("PromptBox"));
            // The first escape raises the prompt and the second confirms it. SessionData is posted
            // at once, and the quit is requested within three seconds.
            game.Do("press Escape").Do("press Escape");
            Assert.Contains(Analytics.Events, e => e.Name == "SessionData");
            game.Do("wait 3");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void AnalyticsPostOnlyTheGroupsTheMaskAllows()
        {
            TestKit game = new TestKit().Start().PickTopic();
            game.OpenCard("101");
            // With the default mask, opening a card posts no analytics events.
            Assert.Empty(Analytics.Events);
            game.Do("press Escape");
            // Mask 56 (bits 3, 4 and 5) lets ViewCard, AnswerY and PurchaseTokens through, while
            // AnswerN does not appear.
            Singleton<AnalyticsManager>.Instance.SetAnalyticsBitMask(1 << 4 | 1 << 5 | 1 << 3);
            game.OpenCard("102");
            Assert.Equal("102", Analytics.Events.Last(e => e.Name == "ViewCard").Data["id"]);
            game.Do("tap ButtonGUESS").Type("DEXHARLOW").Do("tap GUESS");
            // The answer event's id is the question id followed by ":0".
            Assert.Equal("102:0", Analytics.Events.Last(e => e.Name == "AnswerY").Data["id"]);
            game.Do("wait 4").Do("tap ButtonGetTokens").Do("tap ButtonBuyTokens1");
            Assert.Contains(Analytics.Events, e => e.Name == "PurchaseTokens");
            Assert.DoesNotContain(Analytics.Events, e => e.Name == "AnswerN");
        }

        [Fact]
        public void AskForHelpAndBragShareTheQuestionScreen()
        {
            TestKit game = new TestKit().Start().PickTopic().OpenCard("101");
            game.Do("tap ButtonHelp");
            game.Do("wait 0.1");
            // The screen grab is saved as a PNG in the data folder. The file is checked by its
            // signature bytes: 0x89 followed by "PNG".
            string png = Path.Combine(game.DataPath, "GuessyStars2.png");
            Assert.True(File.Exists(png));
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png).Take(4));
            // The share goes out as an Android activity that names the saved file, and it also
            // unlocks an achievement.
            Assert.Contains(AndroidJavaObject.StartedActivities, a => a.Contains("Help me identify") && a.Contains(png));
            Assert.Contains("CgkI6M23le0JEAIQEA", Cloud.Achievements.Unlocked);
            // Once the grab is done, the grab manager object is inactive.
            Assert.False(Find("ScreenGrabManager").activeSelf);

            Questions.SetHasBeenAnswered("101", true);
            // On an answered card, the brag button shares the grab with its own text.
            game.Do("press Escape").Do("tap " + CardFor("101")).Do("tap ButtonBrag").Do("wait 0.1");
            Assert.Contains(AndroidJavaObject.StartedActivities, a => a.Contains("I guessed this star"));
        }

        [Fact]
        public void TutorialsStepAndAreRememberedAsSeen()
        {
            TestKit game = new TestKit().Start();
            // Choosing topic 0 after a fresh start begins the round tutorial at step 1.
            game.Do("tap SelectTopic0");
            Assert.True(Active("Tutorial1"));
            game.Do("tap ButtonNextTutorial");
            Assert.True(Active("Tutorial2"));
            // Two more taps go from step 2 to step 9, so the tutorial numbers do not run one after
            // another.
            game.Do("tap ButtonNextTutorial").Do("tap ButtonNextTutorial");
            Assert.True(Active("Tutorial9"));
            game.Do("tap ButtonNextTutorial");
            Assert.False(Active("Tutorial"));
            // Finishing sets shownRoundTutorials to 1. The first card then starts the question
            // tutorial at step 6, which sets its own flag after five taps.
            Assert.Equal(1, PlayerPrefs.GetInt("shownRoundTutorials"));
            game.Do("tap " + CardFor("101"));
            Assert.True(Active("Tutorial6"));
            for (int i = 0; i < 5; i++)
                game.Do("tap ButtonNextTutorial");
            Assert.Equal(1, PlayerPrefs.GetInt("shownQuestionTutorials"));
        }

        [Fact]
        public void RateUsShowsOnceAfterEnoughAnswers()
        {
            TestKit game = new TestKit().Start().PickTopic().OpenCard("101");
            game.Do("press Escape");
            // Twenty questions, taken from the key list after the first ten, are marked answered.
            // That brings the count high enough for the next card to open rate-us.
            foreach (string id in Questions.keyList.Skip(10).Take(20))
                Questions.SetHasBeenAnswered(id, true);
            game.Do("tap " + CardFor("102"));
            Assert.True(Active("RateUsPanel"));
            // Yes opens the rate URL from the version data and closes the panel. The next card
            // opens straight into View, so the panel does not show again.
            game.Do("tap ButtonRateYes");
            Assert.Contains(Singleton<AssetManager>.Instance.versionData.rateUsURL_android, Application.OpenedURLs);
            Assert.False(Active("RateUsPanel"));
            game.Do("tap " + CardFor("102"));
            Assert.Equal(GameManager.GameMode.View, Mode);
        }

        [Fact]
        public void CutscenesPlayAndEndThemselves()
        {
            TestKit game = new TestKit().Start().PickTopic().OpenCard("101");
            // The disco cutscene copies the model's 943 particles and switches model by 0.6 s. It
            // starts music and particles by 1.1 s, moves the camera, and turns itself off two
            // seconds later.
            game.Do("tap ButtonCS_Disco");
            Assert.True(Active("Cutscene_Disco"));
            Assert.Equal(943, Find("DiscoVoxMain").GetComponent<ParticleSystem>().particleCount);
            game.Do("wait 0.6");
            Assert.True(Active("DiscoModelB"));
            game.Do("wait 0.5");
            Assert.Contains("MasterAudio: PlaySound DiscoMusic vol 1", MasterAudio.Log);
            Assert.True(Active("DiscoParticles"));
            Assert.NotEqual(0f, Find("MainCamera").transform.position.x);
            game.Do("wait 2");
            Assert.False(Active("Cutscene_Disco"));

            // The missile falls below y 3 within half a second, becomes the explosion sprite, and
            // is destroyed a second later. The == null check uses Unity's overload, which treats
            // destroyed objects as null.
            game.Do("tap ButtonCS_Invader").Do("wait 0.5");
            GameObject missile = Find("Missile(Clone)");
            Assert.True(missile.transform.position.y < 3f);
            game.Do("wait 1");
            Assert.Equal("explosion", missile.GetComponent<SpriteRenderer>().sprite.name);
            game.Do("wait 1");
            Assert.True(missile == null);
        }

        [Fact]
        public void ScreenBehavioursSlideFadeFlashPulseScrollSwitchAndRotate()
        {
            TestKit game = new TestKit().Start().PickTopic();
            // An element off screen in the round comes on at its override position in View and stays.
            Find("AnsweredButtons").GetComponent<UITransitions>().modeOffsetOverridesDictionary[GameManager.GameMode.View]
                = new UIModeOffset { vOffset = new Vector3(0, -300, 0) };
            // The background's colour and scale are read on the round screen, to compare after the
            // card opens.
            Material bg = Find("Background").GetComponent<Renderer>().material;
            Color roundColor = bg.color;
            Assert.True(Find("Background").transform.localScale.x > 1f);
            game.OpenCard("101").Do("wait 1");
            Assert.True(Active("AnsweredButtons"));
            // Precision 1 compares the values rounded to one decimal place.
            Assert.Equal(-300f, Find("AnsweredButtons").GetComponent<RectTransform>().anchoredPosition3D.y, 1);
            Assert.False(Active("RoundPanel"));
            Assert.False(Active("KeyboardPanel"));
            Assert.NotEqual(roundColor, bg.color);
            game.Do("tap ButtonGUESS").Do("wait 1");
            Assert.True(Active("KeyboardPanel"));
            // In Question mode the question panel slides to its on-screen position at the origin.
            Assert.Equal(Vector3.zero, Find("QuestionPanel").transform.localPosition);

            Assert.Contains("fps", Text("FPSText"));
            // The get-tokens button flashes, so its normal colour has changed 0.3 s later.
            Color flash = Find("ButtonGetTokens").GetComponent<Button>().colors.normalColor;
            game.Do("wait 0.3");
            Assert.NotEqual(flash, Find("ButtonGetTokens").GetComponent<Button>().colors.normalColor);
            // The round panel's texture has scrolled away from a zero offset.
            Assert.NotEqual(Vector2.zero, Find("RoundPanel").GetComponent<TextureScroller>().material.GetTextureOffset("_MainTex"));
            game.Do("tap ButtonToggleParticles").Do("wait 0.5");
            // Switching particles on fills the sparkle system to at least 300.
            Assert.True(Find("Sparkles").GetComponent<ParticleSystem>().particleCount >= 300);

            game.Do("tap ButtonGetTokens");
            Assert.True(Active("ButtonWatchMovie"));
            Assert.False(Active("NoAdsText"));
            // The opened panel becomes the last child of CanvasHUD, which Unity's UI draws on top.
            Assert.Equal("GetTokensPanel", Find("CanvasHUD").transform.GetChild(Find("CanvasHUD").transform.childCount - 1).name);

            // Round complete is shown directly. Over a second the sunburst turns and its image
            // changes to sunburst1.
            Singleton<RoundCompleteManager>.Instance.ShowRoundComplete(0);
            Quaternion sun = Find("Sunburst").transform.rotation;
            game.Do("wait 1");
            Assert.Equal("sunburst1", Find("SunburstImage").GetComponent<Image>().sprite.name);
            Assert.NotEqual(sun, Find("Sunburst").transform.rotation);
        }
    }
}
