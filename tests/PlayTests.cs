/*
 * Plays the game through TestKit: each test starts or restarts the scene, drives it with tap,
 * drag, pinch, press, wait and type commands, and reads back UI text, active objects, the game
 * mode and singleton state. The Engine clock is advanced with Step and Run so that timed work
 * finishes between checks, such as sign-in, curtains, text typing and transitions. A restart given
 * the same DataPath reads the data saved by the run before, which is how the saved seed and topic
 * are checked. WithResources applies a change to the resource folder before running the block
 * given to it.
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
    /// The game's play, through the scene as host/ builds it.
    public class PlayTests
    {
        /// <summary>
        /// Read on every use rather than cached, so it follows whatever instance the singleton
        /// returns at that moment, including after a restart.
        /// </summary>
        static QuestionManager Questions { get { return Singleton<QuestionManager>.Instance; } }
        static string Answer(string id) { return Questions.GetQuestionData(id).answer; }
        /// <summary>
        /// Returns the sprite on a card's star image, found by the card name plus "Star". The
        /// sprite's name (starOff, starOn, starLocked) shows the card's state.
        /// </summary>
        static Sprite Star(string card) { return Find(card + "Star").GetComponent<Image>().sprite; }

        [Fact]
        public void StartUpSignsInOpensCurtainsAndSwitchesTheGameOn()
        {
            TestKit game = new TestKit().Start(0);
            // One step is enough for the sign-in to report success in the progress text.
            Engine.Step();
            Assert.Equal("Sign in OK", Text("ProgressText"));
            Transform cog = Find("Cog0").transform;
            Quaternion before = cog.rotation;
            // After 1.1 s the initialise text shows one dot. After two more seconds the cog has
            // turned, the curtains are gone and the game object is active.
            Engine.Run(1.1f);
            Assert.Equal("Loading.", Text("InitialiseText"));
            Engine.Run(2f);
            Assert.NotEqual(before, cog.rotation);
            Assert.True(Cloud.IsSignedIn);
            Assert.True(Singleton<WaitForSplashComplete>.Instance.processedSplash);
            Assert.False(Active("Curtains"));
            Assert.True(Active("Game"));
            Assert.Contains("MasterAudio: PlaySound Curtains vol 1", MasterAudio.Log);
            // A handled sign-in is not taken back by the sign-in timeout.
            Engine.Run(20f);
            Assert.False(Singleton<SaveManager>.Instance.cloudLoginFailed);
            // The refused version request comes back on the real clock.
            while (Singleton<AssetManager>.Instance.versionData.bundleVersion == -1)
                Engine.Step();
            // The version text is on the settings panel, so a topic is picked first to reach the
            // round screen and its settings button.
            game.PickTopic().Do("tap ButtonSettings");
            Assert.Equal("Version: 3.0_standin_x2", Text("VersionText"));
        }

        [Fact]
        public void WithoutSignInTheTimeoutFallsBackToTheLocalSave()
        {
            // The scene is built by hand instead of through Start so that sign-in can be made
            // unavailable before the build runs.
            TestKit game = new TestKit();
            Engine.NewScene(game.DataPath);
            Cloud.SignInAvailable = false;
            game.Scene = Host.GameScene.Build();
            // At 10 s the game is still waiting on sign-in. By 25 s the timeout has marked the
            // cloud login as failed and switched the game on anyway.
            Engine.Run(10f);
            Assert.False(Active("Game"));
            Assert.StartsWith("Signing in", Text("InitialiseText"));
            Engine.Run(15f);
            Assert.True(Singleton<SaveManager>.Instance.cloudLoginFailed);
            Assert.True(Active("Game"));
            Assert.Equal("Sign in Failed", Text("ProgressText"));
        }

        [Fact]
        public void RoundScreenShowsTwelveShuffledCardsAndChangesRound()
        {
            TestKit game = new TestKit().Start().PickTopic();
            // The shuffled order of question IDs is kept, so it can be compared after the restart
            // below.
            string[] order = Singleton<RoundManager>.Instance.roundCards.Select(c => c.questionID).ToArray();
            Assert.Equal(12, order.Distinct().Count());
            // Whatever the shuffle, the card numbers 1 to 12 each appear exactly once once they
            // are sorted.
            Assert.Equal(Enumerable.Range(1, 12).Select(i => i.ToString()), Enumerable.Range(1, 12).Select(i => Text("Card" + i + "Number")).OrderBy(n => int.Parse(n)));
            Assert.Equal("starOff", Star("Card1").name);
            Assert.Equal("Silver Screen", Text("RoundTitle"));
            // Next, then next again, brings back the first title, so this topic has two rounds and
            // RoundNext wraps around.
            game.Do("tap RoundNext");
            Assert.Equal("Red Carpet", Text("RoundTitle"));
            game.Do("tap RoundNext");
            Assert.Equal("Silver Screen", Text("RoundTitle"));
            game.Do("tap RoundPrevious");
            Assert.Equal("Red Carpet", Text("RoundTitle"));
            // A horizontal drag of half the screen also changes the round, the same as a button
            // tap.
            game.Do("drag 0.5 0");
            Assert.Equal("Silver Screen", Text("RoundTitle"));

            // Rounds lock once forceUnlockedRounds is off: round 2 while round 1 is unanswered.
            game.Do("tap ButtonSettings");
            game.Do("tap ToggleUR");
            game.Do("tap RoundNext");
            Assert.Equal("starLocked", Star("Card1").name);
            // As well as the locked star, a locked card's image is tinted black.
            Assert.Equal(Color.black, Find("Card1Image").GetComponent<Image>().color);

            // The same saved seed gives the same order after a restart.
            new TestKit(game.DataPath).Start();
            Assert.Equal(order, Singleton<RoundManager>.Instance.roundCards.Select(c => c.questionID).ToArray());

            // A card image past the last question is left out.
            WithResources(res => File.Copy(Path.Combine(res, "CardImages", "c00.png"), Path.Combine(res, "CardImages", "c48.png")), () =>
            {
                new TestKit().Start();
                // An extra image numbered past the last question does not stop the question
                // manager from becoming ready.
                Assert.True(Singleton<ManagerManager>.Instance.questionManagerReady);
            });
        }

        [Fact]
        public void TopicPanelSelectsTopicsAndKeepsTheChoice()
        {
            TestKit game = new TestKit().Start().PickTopic();
            game.Do("tap ButtonTopic");
            Assert.True(Active("SelectTopicPanel"));
            // Topic 0 starts with none of its 24 questions answered.
            Assert.Equal("Answered 0/24", Text("TopicComplete0"));
            Assert.Equal("Pop Idols", Text("TopicTitle1"));
            // Picking topic 1 closes the panel, renames the topic and moves the round title to
            // that topic's first round.
            game.Do("tap SelectTopic1");
            Assert.False(Active("SelectTopicPanel"));
            Assert.Equal("Pop Idols", Text("TopicTitle"));
            Assert.Equal("Chart Toppers", Text("RoundTitle"));

            // The chosen topic is saved, and a restart with the same data brings it back.
            new TestKit(game.DataPath).Start();
            Assert.Equal("Pop Idols", Text("TopicTitle"));

            // A saved topic past the end of the list gives the last topic.
            PlayerPrefs.SetInt("TopicIndex", 5);
            new TestKit(game.DataPath).Start();
            // Index 5 is clamped to the end of the list, so Sports Heroes is the last topic.
            Assert.Equal("Sports Heroes", Text("TopicTitle"));
        }

        [Fact]
        public void NewTopicIsHighlightedAndOpensTheTopicPanelAfterTheHint()
        {
            TestKit game = new TestKit().Start(0);
            Engine.Step();
            // What AssetManager sets from a server intro text holding "<NEW TOPIC>".
            AssetManager assets = Singleton<AssetManager>.Instance;
            // These are set after the first step but before the three-second run, so they are in
            // place when start-up reaches the intro hint.
            assets.highlightNewTopic = true;
            assets.versionData.introTextTitle = "News";
            assets.versionData.introTextBody = "A new topic!";
            Engine.Run(3f);
            Assert.True(Active("HintPanel"));
            Assert.Equal("A new topic!", Text("HintBody"));
            Assert.Equal("Sports Heroes", Text("TopicTitle"));
            // activeSelf is used here, which checks the label's own flag whatever the state of its
            // parents.
            Assert.True(Find("NewTopicText").activeSelf);
            // Because the new topic is highlighted, closing the hint goes on to open the topic
            // panel.
            game.Do("tap ButtonCloseHint");
            Assert.True(Active("SelectTopicPanel"));
        }

        [Fact]
        public void TappingACardTypesTheQuestionAndShowsTheModel()
        {
            // The game is in View as soon as the card opens. The question text still holds a "£"
            // at that point, and reads in full only after the two-second wait.
            TestKit game = new TestKit().Start().PickTopic().OpenCard("101");
            Assert.Equal(GameManager.GameMode.View, Mode);
            Assert.Contains("£", Text("QuestionText"));
            game.Do("wait 2");
            Assert.Equal("Who is this movie star?", Text("QuestionText"));
            // The pattern shows one underscore per letter and keeps the gap between words. Once
            // the question is answered it shows the answer itself.
            Assert.Equal("____ ____", Text("AnswerPattern"));
            ParticleVOX vox = Object.FindObjectOfType<ParticleVOX>();
            Assert.True(vox.mainSystem.gameObject.activeInHierarchy);
            Assert.Equal(943, vox.mainSystem.particleCount);
            Color red;
            // The expected colour is parsed from hex the same way the game parses it, so the two
            // compare exactly.
            ColorUtility.TryParseHtmlString("#CE5E5E", out red);
            Assert.Equal(red, Singleton<GameManager>.Instance.targetColor);

            // Question 102 is marked answered directly, so reopening its card picks ViewAnswered
            // instead of View.
            Questions.SetHasBeenAnswered("102", true);
            game.Do("tap ButtonBack");
            game.Do("tap " + CardFor("102"));
            Assert.Equal(GameManager.GameMode.ViewAnswered, Mode);
            Assert.Equal("DEX HARLOW", Text("AnswerPattern"));
        }

        [Fact]
        public void DragSpinsTheModelAndPinchZooms()
        {
            TestKit game = new TestKit().Start().PickTopic().OpenCard("101");
            Transform model = Find("Model").transform;
            // The drag turns the model at once, and the turn carries on after the drag ends, so
            // the angle has changed again 0.2 s later.
            game.Do("drag 0.3 0");
            float afterDrag = model.eulerAngles.y;
            Assert.NotEqual(0f, afterDrag);
            game.Do("wait 0.2");
            Assert.NotEqual(afterDrag, model.eulerAngles.y);

            Camera cam = Object.FindObjectOfType<PinchZoom>().camera;
            game.Do("wait 1");
            float fov = cam.fieldOfView;
            // Pinching narrows the camera's field of view, that is, it zooms in.
            game.Do("pinch 0.3");
            Assert.True(cam.fieldOfView < fov);

            Vector3 viewPos = cam.transform.position;
            // Going to the guess screen moves the camera away from its viewing position.
            game.Do("tap ButtonGUESS");
            game.Do("wait 1");
            Assert.NotEqual(viewPos, cam.transform.position);
        }

        [Fact]
        public void AutoSpinStopsWhenTheSpinSettingIsOff()
        {
            TestKit game = new TestKit().Start().PickTopic();
            game.Do("tap ButtonSettings");
            game.Do("tap ToggleSpin");
            game.Do("tap ButtonCloseSettings");
            game.OpenCard("101");
            game.Do("wait 4");
            // With spin off, nothing turns the model, so after four seconds its rotation is still
            // the identity.
            Assert.Equal(Quaternion.identity, Find("Model").transform.rotation);
        }

        [Fact]
        public void TypingTheAnswerOnTheKeyboardIsAccepted()
        {
            TestKit game = new TestKit().Start().PickTopic().OpenCard("101");
            string card = CardFor("101");
            game.Do("wait 1");
            game.Do("tap ButtonGUESS");
            Assert.Equal(GameManager.GameMode.Question, Mode);
            game.Type("NORX");
            Assert.Equal("NORX ____", Text("AnswerPattern"));
            // Backspace removes the X and steps back to its slot. Left then right return to that
            // same slot, so the A lands where the X was.
            game.Do("tap Backspace");
            game.Do("tap LeftArrow");
            game.Do("tap RightArrow");
            game.Type("A");
            Assert.Equal("NORA ____", Text("AnswerPattern"));
            game.Do("tap CLEAR");
            Assert.Equal("____ ____", Text("AnswerPattern"));
            // A keyboard key without a Button sends its name.
            Key bare = new GameObject("N").AddComponent<Key>();
            bare.isKeyboardKey = true;
            game.Do("wait 0.1");
            // The key is pressed directly because there is no Button for the tap command to find.
            // The pointer data passed in is null.
            bare.OnPointerDown(null);
            Assert.Equal("N___ ____", Text("AnswerPattern"));
            Object.Destroy(bare.gameObject);
            game.Do("tap CLEAR");
            game.Type("NORAVALE");
            // Tapping the second letter of the answer moves the cursor there; A overwrites it.
            game.Do("tap ButtonGUESS " + (0.5f + (1 - 4f) / 15.5f).ToString(System.Globalization.CultureInfo.InvariantCulture) + " 0.125");
            Assert.Equal(1, Questions.keyPos);
            game.Type("O");
            // With O in slot 1 the entry is correct. The right text shows and the answer is
            // recorded at once, and Correct mode follows after the 1.5 s wait.
            game.Do("tap GUESS");
            Assert.True(Find("RightText").GetComponent<Text>().enabled);
            Assert.True(Questions.HasBeenAnswered("101"));
            game.Do("wait 1.5");
            Assert.Equal(GameManager.GameMode.Correct, Mode);
            ParticleVOX vox = Object.FindObjectOfType<ParticleVOX>();
            ParticleSystem.Particle[] p = new ParticleSystem.Particle[1];
            // In Correct mode the model's particles are set moving, which is checked on the first
            // particle.
            vox.mainSystem.GetParticles(p);
            Assert.NotEqual(Vector3.zero, p[0].velocity);
            // Four seconds after the guess the round screen is back, with this card's star on and
            // its sheen active.
            game.Do("wait 2.5");
            Assert.Equal(GameManager.GameMode.Round, Mode);
            Assert.Equal("starOn", Star(card).name);
            Assert.True(Find(card).GetComponent<RoundCard>().sheenActive);
        }

        [Fact]
        public void WrongAndNearlyRightGuesses()
        {
            TestKit game = new TestKit().Start().PickTopic().OpenCard("101");
            game.Do("tap ButtonGUESS");
            // Guessing with nothing typed stays in Question mode.
            game.Do("tap GUESS");
            Assert.Equal(GameManager.GameMode.Question, Mode);
            game.Type("ABCDEFGH");
            // Return submits a wrong guess, which goes back to View and shows the wrong text.
            game.Do("tap Return");
            Assert.Equal(GameManager.GameMode.View, Mode);
            Assert.True(Find("WrongText").GetComponent<Text>().enabled);

            // Auto-correct off: nearly right shows the wrong letters.
            Singleton<SettingsManager>.Instance.ToggleAutoCorrectEnable(false);
            game.Do("tap ButtonGUESS");
            game.Do("tap CLEAR");
            game.Type("NORAVALI");
            game.Do("tap GUESS");
            Assert.True(Find("AlmostText").GetComponent<Text>().enabled);
            Assert.Equal("        I", Text("AnswerWrongLetters"));
            Assert.False(Questions.HasBeenAnswered("101"));

            // Auto-correct on: Chuck says "I'll give you that" and the answer is accepted.
            Singleton<SettingsManager>.Instance.ToggleAutoCorrectEnable(true);
            game.Do("tap ButtonGUESS");
            game.Do("tap CLEAR");
            game.Type("NORAVALI");
            game.Do("tap GUESS");
            Assert.Equal(GameManager.GameMode.GiveYouThat, Mode);
            game.Do("wait 1.5");
            Assert.Contains("\n\n", Text("ChuckText"));
            game.Do("wait 1");
            // A second after GiveYouThat, the nearly-right answer counts as answered.
            Assert.True(Questions.HasBeenAnswered("101"));
        }

        [Fact]
        public void BombExplodesAnAnsweredCard()
        {
            TestKit game = new TestKit().Start().PickTopic();
            Questions.SetHasBeenAnswered("101", true);
            // The card is marked answered first, so opening it goes to the answered view, where
            // the bomb is tapped.
            game.Do("tap " + CardFor("101"));
            game.Do("tap ButtonBomb");
            Assert.Equal(GameManager.GameMode.AnsweredExplode, Mode);
            game.Do("wait 2.5");
            Assert.Equal(GameManager.GameMode.Round, Mode);
        }

        [Fact]
        public void CluesRevealInOrderForTokens()
        {
            TestKit game = new TestKit().Start().PickTopic().OpenCard("104");
            game.Do("tap ButtonClue");
            Assert.Equal(GameManager.GameMode.Clue, Mode);
            // Unrevealed clue text shows question marks. Tapping clue 1 before clue 0 reveals
            // nothing, so clues open in order.
            Assert.Equal("???????", Text("ClueText0"));
            game.Do("tap ButtonClue_1");
            Assert.Equal("???????", Text("ClueText1"));
            game.Do("tap ButtonClue_0");
            Assert.Equal("Queen of\nromantic comedies", Text("ClueText0"));
            game.Do("tap ButtonClue_1");
            Assert.Equal("Italian\nfilm star", Text("ClueText1"));
            Assert.Equal("IT", Find("ClueFlag1").GetComponent<Image>().sprite.name);
            game.Do("tap ButtonClue_2");
            // The third clue lists the answer's letters and switches to Question mode. There, keys
            // for letters outside that list are disabled.
            Assert.Equal("Made from 'ACEHIMRTVY'", Text("ClueText2"));
            Assert.Equal(GameManager.GameMode.Question, Mode);
            Assert.False(Find("B").GetComponent<Button>().interactable);
            Assert.True(Find("V").GetComponent<Button>().interactable);
            game.Do("wait 3");
            // The wait lets the shown balance settle at 14, which is six below the 20 a new game
            // has.
            Assert.Equal("14", Text("TokenBalance"));

            // The prop clue shows the prop model.
            game.Do("press Escape");
            game.Do("press Escape");
            game.OpenCard("102");
            game.Do("tap ButtonClue");
            foreach (string b in new[] { "ButtonClue_0", "ButtonClue_1", "ButtonClue_2" })
                game.Do("tap " + b);
            // After the third clue on card 102, the prop's clue particle system is shown.
            Assert.True(Object.FindObjectOfType<ParticleVOX>().clueSystem.gameObject.activeInHierarchy);

            // Revealed letters become the entry pattern; too few tokens asks to get more.
            game.Do("press Escape");
            game.Do("press Escape");
            game.OpenCard("101");
            game.Do("tap ButtonClue");
            foreach (string b in new[] { "ButtonClue_0", "ButtonClue_1", "ButtonClue_2" })
                game.Do("tap " + b);
            Assert.Equal("N___ V___", Text("AnswerPattern"));
            // Three cards have had three clues each, and the balance is now too low for the fourth
            // clue, so the prompt appears instead.
            game.Do("tap ButtonClue_3");
            Assert.Equal("NOT ENOUGH TOKENS", Text("PromptTitle"));
            // Escape closes the prompt without opening the token panel. Tapping Yes on the same
            // prompt opens it.
            game.Do("press Escape");
            Assert.False(Active("PromptBox"));
            game.Do("tap ButtonClue").Do("tap ButtonClue_3");
            game.Do("tap PromptBoxYes");
            Assert.True(Active("GetTokensPanel"));

            // An empty clue reveals the whole answer.
            WithResources(res => File.WriteAllText(Path.Combine(res, "CelebQuestionsV3.csv"),
                File.ReadAllText(Path.Combine(res, "CelebQuestionsV3.csv")).Replace("R:N___ V___|K:,", "R:N___ V___|,")), () =>
            {
                // The edit removes the K: entry after question 101's reveal pattern, which leaves
                // its fourth clue empty. A fresh start reads the edited file, so opening that clue
                // answers the question outright.
                TestKit g = new TestKit().Start().PickTopic().OpenCard("101").Do("tap ButtonClue");
                foreach (string b in new[] { "ButtonClue_0", "ButtonClue_1", "ButtonClue_2", "ButtonClue_3" })
                    g.Do("tap " + b);
                Assert.True(Questions.HasBeenAnswered("101"));
            });
        }

        [Fact]
        public void TokensCountUpFromAdsAndThePanelHidesPacksWithoutAStore()
        {
            TestKit game = new TestKit().Start().PickTopic();
            game.Do("tap ButtonGetTokens");
            Assert.Equal("$9.99", Text("TokenCost2"));
            Assert.Equal("125", Text("TokenAmount2"));
            // Mask bit 7 lets RequestAd through. It carries the balance at the time of the
            // request, which is 20 in a new game.
            Singleton<AnalyticsManager>.Instance.SetAnalyticsBitMask(1 << 7);
            game.Do("tap ButtonWatchMovie");
            Assert.Equal(20, Analytics.Events.Single(e => e.Name == "RequestAd").Data["TokenCount"]);
            game.Do("wait 0.5");
            // Half a second in, the balance is still counting up, so 20 or 21 is shown. Two
            // seconds later it rests at 22, two tokens for the ad.
            int shown = int.Parse(Text("TokenBalance"));
            Assert.InRange(shown, 20, 21);
            game.Do("wait 2");
            Assert.Equal("22", Text("TokenBalance"));
            // Buying pack 3 here leaves the balance unchanged at 22.
            game.Do("tap ButtonBuyTokens3");
            game.Do("wait 2");
            Assert.Equal("22", Text("TokenBalance"));
            game.Do("tap ButtonBack_Tokens");
            Assert.False(Active("GetTokensPanel"));

            // With billing unavailable, the token panel opens without its pack list.
            Soomla.SoomlaStore.BillingAvailable = false;
            game.Do("tap ButtonGetTokens");
            Assert.False(Active("BuyPanel"));
        }
    }
}
