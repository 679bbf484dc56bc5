// The game's scene, built in code as Unity's editor would lay it out: the start-up objects active at
// once, the game's objects switched on by WaitForSplashComplete after the splash. It wires the
// fields and buttons as the inspector would and holds none of the game's logic.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;
using Mode = GameManager.GameMode;

namespace Host
{
    public class GameScene : SceneKit
    {
        /// <summary>
        /// Root is the parent of every object built here. GameRoot is its child "Game", which holds
        /// everything BuildGame makes and is handed to WaitForSplashComplete.
        /// </summary>
        public GameObject Root, GameRoot;

        /// <summary>
        /// Creates the scene and builds its whole hierarchy in one call. Program keeps the returned
        /// object as the scene that its show command reads panels from.
        /// </summary>
        public static GameScene Build()
        {
            GameScene s = new GameScene();
            s.BuildAll();
            return s;
        }

        /// <summary>
        /// Builds the start-up objects first, then the game subtree, and activates Root only at the
        /// end. Root is created inactive, and as in Unity components under an inactive parent get
        /// no Awake or OnEnable until it becomes active. So every inspector-style field below is
        /// set before any component's activation callbacks run.
        /// </summary>
        void BuildAll()
        {
            Root = Obj("Scene", null, false);
            // These two sprites are shared. The coin goes on every clue cost image, and both are
            // handed to each clue panel.
            Sprite coin = new Sprite("coin"), lockSprite = new Sprite("lock");

            // ---- start-up objects ----
            Camera cam = Add<Camera>(Obj("MainCamera", Root.transform));
            // This is the starting pose only. RotateObject later receives this same camera along
            // with its own pose points.
            cam.transform.position = new Vector3(0, 10, -30);
            cam.fieldOfView = 60f;
            Add<SplashScreenCheck>(cam.gameObject);
            Add<ManagerManager>(Obj("ManagerManager", Root.transform));
            Add<AssetManager>(Obj("AssetManager", Root.transform));
            Add<SaveManager>(Obj("SaveManager", Root.transform));
            Add<AnalyticsManager>(Obj("AnalyticsManager", Root.transform));
            Add<AudioManager>(Obj("AudioManager", Root.transform));
            Add<AchievementManager>(Obj("AchievementManager", Root.transform));
            Add<AdManager>(Obj("AdManager", Root.transform));
            Add<IAPManager>(Obj("IAPManager", Root.transform));

            GameObject startCanvas = Canvas("StartCanvas", Root.transform, cam, false);
            // Curtains covers the full screen. The loading texts, cogs and intro progress text are
            // all its children, so they are hidden along with it.
            GameObject curtains = UI("Curtains", startCanvas.transform, 0, 0, Screen.width, Screen.height);
            Animator curtainAnim = Add<Animator>(curtains);
            Add<PlayAudioAnimEvent>(curtains);
            Add<AnimVisibility>(curtains).target = curtains;
            // The one-second clip plays the curtain sound at time 0 and calls Hide at time 1.
            // PlayAudioAnimEvent and AnimVisibility sit on the object that owns the Animator
            // because animation events reach components on that object. AnimVisibility targets
            // curtains itself.
            curtainAnim.SetClip("OpenCurtains", new AnimationClip("OpenCurtains", 1f).Event(0f, "PlayAudio", "Curtains").Event(1f, "Hide"));

            // The loading texts sit low on the curtains, 100 units apart at y -600 and -700. The
            // cogs are above them at -400 and the intro progress text is below at -800.
            StartProgressManager spm = Add<StartProgressManager>(startCanvas);
            spm.initialiseText = Label("InitialiseText", curtains.transform, "Loading", 0, -600);
            spm.progressText = Label("ProgressText", curtains.transform, "", 0, -700);
            // The pulse is added to the loading text's own object and pointed back at that same
            // Text.
            spm.textPulse = Add<TextHighlightPulse>(spm.initialiseText.gameObject);
            spm.textPulse.text = spm.initialiseText;
            spm.textPulse.progressString = "...";
            spm.cogs = UI("Cogs", curtains.transform, 0, -400);
            // Three cogs sit at x -120, 0 and 120 with 8, 12 and 16 teeth. i % 2 == 0 makes cogs 0
            // and 2 clockwise and cog 1 not, so neighbouring cogs turn opposite ways.
            for (int i = 0; i < 3; i++)
            {
                Cog cog = Add<Cog>(UI("Cog" + i, spm.cogs.transform, i * 120 - 120, 0));
                cog.teethCount = 8 + i * 4;
                cog.clockwise = i % 2 == 0;
            }
            IntroScreenProgress isp = Add<IntroScreenProgress>(startCanvas);
            isp.progressTextUI = Label("IntroProgressText", curtains.transform, "", 0, -800);

            // Created inactive so that it stays off even after Root is activated.
            // WaitForSplashComplete gets it in turnOnafterSplash, along with the camera and the
            // curtain animator.
            GameRoot = Obj("Game", Root.transform, false);
            WaitForSplashComplete wait = Add<WaitForSplashComplete>(Obj("WaitForSplashComplete", Root.transform));
            wait.cam = cam;
            wait.curtainAnimator = curtainAnim;
            wait.turnOnafterSplash.Add(GameRoot);

            // Must run after GameRoot exists, since everything it builds is parented under
            // GameRoot.transform. It must also run before Root is activated.
            BuildGame(cam, coin, lockSprite);
            Root.SetActive(true);
        }

        /// <summary>
        /// Builds the model and its camera poses, the managers, four UI canvases with their popups,
        /// the share screen and the cutscenes, and sets each manager's fields to the objects made
        /// for it. Everything sits under GameRoot, so none of it is active until both Root and
        /// GameRoot are.
        /// </summary>
        void BuildGame(Camera cam, Sprite coin, Sprite lockSprite)
        {
            Transform game = GameRoot.transform;

            // The model, its camera poses and background.
            GameObject model = Obj("Model", game);
            // The model's ParticleVOX gets an active main system and an inactive clue system. The
            // same ParticleVOX also goes to QuestionManager and each clue panel, and its clue
            // system goes to ClueManager.
            ParticleVOX vox = Add<ParticleVOX>(Obj("ParticleVOX", model.transform));
            vox.mainSystem = Particles("VoxMain", vox.transform);
            vox.clueSystem = Particles("VoxClue", vox.transform, false);
            RotateObject rotate = Add<RotateObject>(model);
            rotate.camera = cam;
            rotate.objectToRotate = model.transform;
            rotate.particleVOX = vox;
            // Each camera pose is a fixed point under the game root. The top and bottom positions
            // differ only in height, 15 against 5, while the question and clue poses sit closer,
            // at z -25 and -22.
            rotate.cameraPosTop = Point("CamTop", game, new Vector3(0, 15, -30));
            rotate.cameraPosBottom = Point("CamBottom", game, new Vector3(0, 5, -30));
            rotate.cameraLookAtTop = Point("LookTop", game, new Vector3(0, 5, 0));
            rotate.cameraLookAtBottom = Point("LookBottom", game, new Vector3(0, 8, 0));
            rotate.cameraQuestion = Point("CamQuestion", game, new Vector3(0, 12, -25));
            rotate.cameraQuestionLookAt = Point("LookQuestion", game, new Vector3(0, 4, 0));
            rotate.cameraClue = Point("CamClue", game, new Vector3(0, 8, -22));
            rotate.cameraClueLookAt = Point("LookClue", game, new Vector3(0, 6, 0));
            rotate.swipeBottomNorm = 0.3f;
            rotate.swipeBottomNormKB = 0.45f;
            rotate.swipeTopNorm = 0.75f;
            rotate.ySensitivity = 1f;
            // Created inactive and switched on only after its camera and FOV range (20 to 60) are
            // set, so its activation sees complete fields. The main camera starts at 60, the top
            // of that range.
            PinchZoom pinch = Add<PinchZoom>(Obj("PinchZoom", game, false));
            pinch.camera = cam;
            pinch.minFOV = 20f;
            pinch.maxFOV = 60f;
            pinch.ZoomOutSpeed = 0.5f;
            pinch.ZoomOutSpeedQuestion = 0.5f;
            pinch.gameObject.SetActive(true);
            ScaleBackground bg = Add<ScaleBackground>(Obj("ScaleBackground", game));
            bg.camera = cam;
            // The background is a child of the camera at local z 40, so it stays 40 units in front
            // of the camera wherever the camera moves.
            bg.background = Obj("Background", cam.transform);
            bg.background.transform.localPosition = new Vector3(0, 0, 40);
            Add<Renderer>(bg.background);
            // This is the light SettingsManager later lists in shadowLights.
            Light light = Add<Light>(Obj("Light", game));

            // Managers.
            QuestionManager qm = Add<QuestionManager>(Obj("QuestionManager", game));
            TopicManager tm = Add<TopicManager>(Obj("TopicManager", game));
            RoundManager rm = Add<RoundManager>(Obj("RoundManager", game));
            // Script execution order: the prompt's Escape runs before GameManager's opens one.
            PromptBoxManager pbm = Add<PromptBoxManager>(Obj("PromptBoxManager", game));
            GameManager gm = Add<GameManager>(Obj("GameManager", game));
            ClueManager clm = Add<ClueManager>(Obj("ClueManager", game));
            KeyManager km = Add<KeyManager>(Obj("KeyManager", game));
            SettingsManager sm = Add<SettingsManager>(Obj("SettingsManager", game));
            TutorialManager tut = Add<TutorialManager>(Obj("TutorialManager", game));
            RoundCompleteManager rcm = Add<RoundCompleteManager>(Obj("RoundCompleteManager", game));
            RateUsManager rate = Add<RateUsManager>(Obj("RateUsManager", game));
            HintManager hint = Add<HintManager>(Obj("HintManager", game));
            CutsceneManager csm = Add<CutsceneManager>(Obj("CutsceneManager", game));
            // QuestionManager and GameManager share one RotateObject, so both drive the same model
            // and camera poses.
            qm.particleVoxelSystem = vox;
            qm.rotateObject = rotate;
            gm.rotateObject = rotate;
            clm.clueVOX = vox.clueSystem;
            // The clue reveal particles are created inactive, directly under the game root rather
            // than under the model.
            clm.clueRevealVox = Particles("ClueRevealVox", game, false);
            sm.shadowLights.Add(light);

            // GameManager gets this full-screen container as uiContainer. The four canvases below
            // are its children.
            GameObject ui = UI("UI", game, 0, 0, Screen.width, Screen.height);
            gm.uiContainer = ui.transform;

            // Round screen.
            GameObject roundCanvas = Canvas("CanvasRound", ui.transform, cam, true);
            GameObject roundPanel = UI("RoundPanel", roundCanvas.transform, 0, 0, Screen.width, Screen.height);
            Slide(roundPanel, Mode.Round);
            rm.topicTitle = Label("TopicTitle", roundPanel.transform, "", 0, 850);
            rm.roundTitle = Label("RoundTitle", roundPanel.transform, "", 0, 760);
            rm.roundCardContainer = UI("Cards", roundPanel.transform, 0, 0, 1000, 1300);
            // Twelve cards form a 3-by-4 grid: x is (i % 3) * 320 - 320 and y is 450 - (i / 3) *
            // 300. So i = 7, named Card8, sits at x 0, y -150. Each card's button calls that
            // card's own OnClick.
            for (int i = 0; i < 12; i++)
            {
                RoundCard card = Add<RoundCard>(UI("Card" + (i + 1), rm.roundCardContainer.transform, (i % 3) * 320 - 320, 450 - (i / 3) * 300, 300, 280));
                card.button = Add<Button>(card.gameObject);
                card.button.onClick.AddListener(card.OnClick);
                card.cardBackground = Img("Card" + (i + 1) + "Background", card.transform);
                card.cardImage = Img("Card" + (i + 1) + "Image", card.transform);
                card.cardNumber = Label("Card" + (i + 1) + "Number", card.transform, "", 0, -100);
                // Only one star image is added to each card's starList here.
                card.starList.Add(Img("Card" + (i + 1) + "Star", card.transform));
                card.starOn = new Sprite("starOn");
                card.starOff = new Sprite("starOff");
                card.starLocked = new Sprite("starLocked");
                card.colorCard = List(new Color(0.9f, 0.9f, 0.9f), new Color(1f, 0.85f, 0.3f), new Color(0.3f, 0.3f, 0.3f));
                card.backgroundMat = new Material();
                // The sheen object starts inactive while the sheen particle system is created
                // active. The particles' GameObject is stored as well.
                card.cardSheen = UI("Card" + (i + 1) + "Sheen", card.transform, 0, 0, 300, 280, false);
                card.sheenParticleSys = Particles("Card" + (i + 1) + "SheenParticles", card.transform);
                card.sheenParticles = card.sheenParticleSys.gameObject;
            }
            KeyBtn("RoundNext", roundPanel.transform, ">", 450, -750);
            KeyBtn("RoundPrevious", roundPanel.transform, "<", -450, -750);
            KeyBtn("ButtonTopic", roundPanel.transform, "TOPICS", 0, -750);
            KeyBtn("ButtonSettings", roundPanel.transform, "SETTINGS", 0, -850);
            // The scroller is fetched back with GetComponent to set its direction to (1, 0), a
            // horizontal scroll.
            Add<TextureScroller>(roundPanel).material = new Material();
            roundPanel.GetComponent<TextureScroller>().scrollDirection = new Vector2(1, 0);

            // Clues screen.
            GameObject clueCanvas = Canvas("CanvasClues", ui.transform, cam, true);
            GameObject cluesPanel = UI("CluesPanel", clueCanvas.transform, 0, -500, 1000, 800);
            Slide(cluesPanel, Mode.Clue);
            // Four clue panels are stacked 200 units apart, at y 300, 100, -100 and -300, and each
            // is told its index. Its button at x 400 carries the cost label and a coin image as
            // children.
            for (int i = 0; i < 4; i++)
            {
                CluePanel cp = Add<CluePanel>(UI("CluePanel" + i, cluesPanel.transform, 0, 300 - i * 200, 1000, 180));
                cp.clueIndex = i;
                cp.smallText = Label("ClueText" + i, cp.transform, "");
                cp.flagImage = Img("ClueFlag" + i, cp.transform, null, -400);
                cp.particleVOX = vox;
                // All four buttons get the same object name, ButtonClue_, while the other objects
                // in each panel end in the panel index.
                cp.button = KeyBtn("ButtonClue_", cp.transform, null, 400, 0);
                cp.costText = Label("ClueCost" + i, cp.button.transform, "");
                cp.costImage = Img("ClueCostImage" + i, cp.button.transform, coin, -60);
                cp.coinSprite = coin;
                cp.lockSprite = lockSprite;
            }

            // Keyboard.
            GameObject keyCanvas = Canvas("CanvasKeyboard", ui.transform, cam, true);
            GameObject keyboard = UI("KeyboardPanel", keyCanvas.transform, 0, -650, 1080, 600);
            Slide(keyboard, Mode.Question);
            km.keyboard = keyboard;
            // The 26 letter keys go nine to a row: x is (i % 9) * 110 - 440 and y is 200 - (i / 9)
            // * 110, giving rows of 9, 9 and 8. S (i = 18) lands at x -440, y -20. Each key's
            // object name and label are its letter.
            for (int i = 0; i < 26; i++)
            {
                string letter = ((char)('A' + i)).ToString();
                KeyBtn(letter, keyboard.transform, letter, (i % 9) * 110 - 440, 200 - (i / 9) * 110, true, 100, 100);
            }
            // The control keys share a row at y -200, below the letters. The arrow keys sit at the
            // outer edges at y -100.
            KeyBtn("GUESS", keyboard.transform, "GUESS", 350, -200);
            KeyBtn("CLEAR", keyboard.transform, "CLEAR", -350, -200);
            KeyBtn("Return", keyboard.transform, "ENTER", 120, -200);
            KeyBtn("Backspace", keyboard.transform, "<", -120, -200);
            KeyBtn("LeftArrow", keyboard.transform, "<-", -450, -100);
            KeyBtn("RightArrow", keyboard.transform, "->", 450, -100);

            // Always-on screen: question, view buttons, tokens, popups.
            GameObject hud = Canvas("CanvasHUD", ui.transform, cam, false);
            GameObject questionPanel = UI("QuestionPanel", hud.transform, 0, 0, Screen.width, Screen.height);
            Slide(questionPanel, Mode.View | Mode.Question | Mode.Clue | Mode.ViewAnswered | Mode.Correct | Mode.GiveYouThat | Mode.AnsweredExplode);
            // The pattern label and its three overlay labels share one rect at y -100, 1000 by
            // 100, so highlights, clue-revealed letters and wrong letters are drawn over the
            // pattern. textPattern is also the first entry of textPatterns.
            qm.textQuestion = Label("QuestionText", questionPanel.transform, "", 0, 850, 1000, 100);
            qm.textPattern = Label("AnswerPattern", questionPanel.transform, "", 0, -100, 1000, 100);
            qm.textPatterns.Add(qm.textPattern);
            qm.textPatternHighlights.Add(Label("AnswerHighlight", questionPanel.transform, "", 0, -100, 1000, 100));
            qm.textPatternClueRevealed.Add(Label("AnswerClueRevealed", questionPanel.transform, "", 0, -100, 1000, 100));
            qm.textPatternWrongLetters.Add(Label("AnswerWrongLetters", questionPanel.transform, "", 0, -100, 1000, 100));
            // This unlabelled button covers the same rect as the answer pattern, so a tap on the
            // pattern lands on it.
            KeyBtn("ButtonGUESS", questionPanel.transform, null, 0, -100, false, 1000, 100);
            KeyBtn("ButtonBack", questionPanel.transform, "BACK", -450, 850);
            // All three feedback texts are animated texts with the same 1.5 value.
            gm.wrongText = AnimatedText("WrongText", questionPanel.transform, "Wrong!", 1.5f);
            gm.rightText = AnimatedText("RightText", questionPanel.transform, "Correct!", 1.5f);
            gm.almostText = AnimatedText("AlmostText", questionPanel.transform, "Almost!", 1.5f);

            // The chuck text starts disabled and AnimVisibility is pointed at it. AnimEvents sits
            // beside the Animator to receive the clip's events: Show at 0, the reveal at 1, cheer
            // then give-you-that both at 2, and Hide at 3.
            GameObject chuck = UI("Chuck", questionPanel.transform, 0, 300, 600, 300);
            gm.chuckText = Label("ChuckText", chuck.transform, "");
            gm.chuckText.enabled = false;
            Add<AnimVisibility>(chuck).graphic = gm.chuckText;
            Add<AnimEvents>(chuck);
            gm.nearlyChuck = Add<Animator>(chuck);
            gm.nearlyChuck.SetClip("PlayAnim", new AnimationClip("ChuckGiveYouThat", 3f)
                .Event(0f, "Show").Event(1f, "AnimEvent_RevealGiveYouThat").Event(2f, "AnimEvent_PlayCheer")
                .Event(2f, "AnimEvent_GiveYouThat").Event(3f, "Hide"));

            // The view buttons belong to View and ViewAnswered, the answered buttons only to
            // ViewAnswered. GameManager keeps the bomb button.
            GameObject viewButtons = UI("ViewButtons", hud.transform, 0, -400, 1000, 200);
            Slide(viewButtons, Mode.View | Mode.ViewAnswered);
            KeyBtn("ButtonClue", viewButtons.transform, "CLUES", -300, 0);
            KeyBtn("ButtonHelp", viewButtons.transform, "ASK FOR HELP", 300, 0);
            GameObject answeredButtons = UI("AnsweredButtons", hud.transform, 0, -550, 1000, 200);
            Slide(answeredButtons, Mode.ViewAnswered);
            gm.bombButton = KeyBtn("ButtonBomb", answeredButtons.transform, "BOMB", -300, 0);
            KeyBtn("ButtonBrag", answeredButtons.transform, "BRAG", 300, 0);
            GameObject cutButtons = UI("CutsceneButtons", hud.transform, 0, -700, 1000, 200);
            Slide(cutButtons, Mode.View | Mode.ViewAnswered);
            // cutNames is used twice: for seven HUD buttons at x i * 140 - 420 (from -420 to 420),
            // and later to build one cutscene per name in the same order. So button i and
            // csm.cutscenes[i] share a name.
            string[] cutNames = { "Disco", "Lightning", "UFO", "Whirl", "Splat", "Invader", "Crossy" };
            for (int i = 0; i < cutNames.Length; i++)
                KeyBtn("ButtonCS_" + cutNames[i], cutButtons.transform, cutNames[i], i * 140 - 420, 0, false, 130, 80);
            KeyBtn("ButtonExit", hud.transform, "EXIT", 450, 900);

            // The same Text is both clueTokenBalanceText and the only entry of
            // clueTokenBalanceTextList.
            Text balance = Label("TokenBalance", hud.transform, "", 400, 800);
            clm.clueTokenBalanceText = balance;
            clm.clueTokenBalanceTextList.Add(balance);
            Button getTokens = KeyBtn("ButtonGetTokens", hud.transform, "GET TOKENS", 400, 700);
            // FlashUIButton goes on the button's own object and is pointed back at that button.
            Add<FlashUIButton>(getTokens.gameObject).bttn = getTokens;
            clm.coinDropParticles.Add(Particles("CoinDrop", hud.transform));
            clm.coinDropParticles.Add(Particles("CoinDropTokens", hud.transform));
            Add<DisplayFPS>(hud).uiTextBox = Label("FPSText", hud.transform, "", -450, -900);

            // Popups.
            GameObject tokens = Panel("GetTokensPanel", hud.transform);
            Add<BringToFront>(tokens);
            clm.getTokensPanel = tokens;
            Label("GetTokensTitle", tokens.transform, "GET MORE TOKENS", 0, 600);
            Button watch = KeyBtn("ButtonWatchMovie", tokens.transform, "WATCH AD FOR 2 TOKENS", 0, 400);
            Add<UnityAdsButton>(watch.gameObject);
            Text noAds = Label("NoAdsText", tokens.transform, "No videos right now", 0, 300);
            // The watch button and the no-videos label sit in opposite lists of one ShowOrHide of
            // type AdAvailable. disableAllOnDisable is set to false.
            ShowOrHide adShow = Add<ShowOrHide>(tokens);
            adShow.showHideType = ShowOrHide.ShowHideType.AdAvailable;
            adShow.itemsToShow = List(watch.gameObject);
            adShow.itemsToHide = List(noAds.gameObject);
            adShow.disableAllOnDisable = false;
            GameObject buyPanel = UI("BuyPanel", tokens.transform, 0, -100, 1000, 600);
            clm.adPanels.Add(buyPanel);
            // Three buy buttons sit at y 200, 0 and -200, each with an amount label at x -200 and
            // a cost label at 200. tokenAmountText and tokenCostText are filled in the same order,
            // so index i in each list refers to the same button.
            for (int i = 0; i < 3; i++)
            {
                Button buy = KeyBtn("ButtonBuyTokens" + (i + 1), buyPanel.transform, null, 0, 200 - i * 200);
                clm.tokenAmountText.Add(Label("TokenAmount" + (i + 1), buy.transform, "", -200));
                clm.tokenCostText.Add(Label("TokenCost" + (i + 1), buy.transform, "", 200));
            }
            KeyBtn("ButtonBack_Tokens", tokens.transform, "BACK", -400, 800);
            KeyBtn("ButtonNoTokens", tokens.transform, "NO THANKS", 0, -700);
            Btn("ButtonCloseTokens", tokens.transform, "CLOSE", clm.HideGetTokensPanel, 400, 800);

            GameObject prompt = Panel("PromptBox", hud.transform);
            Add<BringToFront>(prompt);
            pbm.promptBoxObject = prompt;
            pbm.textTitle = Label("PromptTitle", prompt.transform, "", 0, 200);
            pbm.textMainBody = Label("PromptBody", prompt.transform, "", 0, 0);
            KeyBtn("PromptBoxYes", prompt.transform, "YES", -200, -200);
            KeyBtn("PromptBoxNo", prompt.transform, "NO", 200, -200);

            // SettingsManager keeps the four toggles it needs as fields. The Unlock rounds toggle
            // is wired straight to sm.ToggleUR with no field.
            GameObject settings = Panel("SettingsPanel", hud.transform);
            sm.settingsPanel = settings;
            sm.toggleSound = Tgl("ToggleSound", settings.transform, "Sound", v => sm.ToggleSoundEnable(v), 0, 600);
            sm.toggleAutoSpin = Tgl("ToggleSpin", settings.transform, "Spin", v => sm.ToggleSpin(v), 0, 500);
            sm.toggleShadows = Tgl("ToggleShadows", settings.transform, "Shadows", v => sm.ToggleShadowEnable(v), 0, 400);
            sm.toggleAutocorrect = Tgl("ToggleAutoCorrect", settings.transform, "Auto-correct", v => sm.ToggleAutoCorrectEnable(v), 0, 300);
            Tgl("ToggleUR", settings.transform, "Unlock rounds", sm.ToggleUR, 0, 200);
            Button signIn = Btn("ButtonSignInOut", settings.transform, null, sm.GoogleLogInOut, 0, 100);
            sm.signInOutText = Label("SignInOutText", signIn.transform, "");
            sm.achievementsUI = UI("AchievementsUI", settings.transform, 0, 0);
            sm.bttnAchievements = Btn("ButtonAchievements", sm.achievementsUI.transform, "ACHIEVEMENTS", sm.DisplayAchievements);
            Btn("ButtonResetProgress", settings.transform, "RESET PROGRESS", sm.ResetProgress, 0, -100);
            Btn("ButtonWebPage", settings.transform, "VISIT WEB PAGE", sm.VisitWebPage, 0, -200);
            Btn("ButtonReplayTutorial", settings.transform, "REPLAY TUTORIAL", tut.ReplayTutorial, 0, -300);
            Btn("ButtonCloseSettings", settings.transform, "CLOSE", sm.HideSettingsPanel, 0, -500);
            // The hidden settings object starts inactive.
            sm.hiddenSettings = UI("HiddenSettings", settings.transform, 0, -700, 200, 80, false);
            VersionNumber version = Add<VersionNumber>(settings);
            version.versionText = Label("VersionText", settings.transform, "", 0, -900);
            version.versionString = "3.0";
            version.bundleIdentifier = "standin";

            GameObject topics = Panel("SelectTopicPanel", hud.transform);
            tm.selectTopicPanel = topics;
            tm.topicTitle = Label("SelectedTopicTitle", topics.transform, "", 0, 700);
            tm.completeText = Label("TopicCompleteTitle", topics.transform, "COMPLETE", 0, 600);
            tm.newText = Label("NewTopicText", topics.transform, "NEW!", 300, 500);
            Add<TextHighlighter>(tm.newText.gameObject).text = tm.newText;
            // The three select methods are put in an array so that loop index i wires button i to
            // SelectTopic i. The buttons sit at y 400, 150 and -100.
            UnityEngine.Events.UnityAction[] selects = { tm.SelectTopic0, tm.SelectTopic1, tm.SelectTopic2 };
            for (int i = 0; i < 3; i++)
            {
                Button select = Btn("SelectTopic" + i, topics.transform, null, selects[i], 0, 400 - i * 250);
                tm.topicTitleText.Add(Label("TopicTitle" + i, select.transform, "", 0, 30));
                tm.topicCompleteText.Add(Label("TopicComplete" + i, select.transform, "", 0, -30));
            }
            Btn("ButtonCloseTopics", topics.transform, "CLOSE", tm.HideSelectTopicPanel, 0, -500);

            GameObject hintPanel = Panel("HintPanel", hud.transform);
            hint.hintPanel = hintPanel;
            hint.textTitle = Label("HintTitle", hintPanel.transform, "", 0, 300);
            hint.textBody = Label("HintBody", hintPanel.transform, "", 0, 0);
            Btn("ButtonCloseHint", hintPanel.transform, "OK", hint.HideHint, 0, -300);

            GameObject ratePanel = Panel("RateUsPanel", hud.transform);
            rate.panel = ratePanel;
            Label("RateUsText", ratePanel.transform, "Enjoying the game? Rate us!");
            Btn("ButtonRateYes", ratePanel.transform, "YES", rate.OnRateButtonClick_YES, -200, -200);
            Btn("ButtonRateNo", ratePanel.transform, "NO", rate.OnRateButtonClick_NO, 200, -200);

            // Both completion panels share the same two exit handlers. The ringmaster image, its
            // two frames and the text Animator belong only to the ordinary round panel.
            rcm.roundCompleteHUD = Panel("RoundCompleteHUD", hud.transform);
            rcm.finalRoundCompleteHUD = Panel("FinalRoundCompleteHUD", hud.transform);
            Label("RoundCompleteText", rcm.roundCompleteHUD.transform, "ROUND COMPLETE!", 0, 300);
            Label("FinalRoundCompleteText", rcm.finalRoundCompleteHUD.transform, "ALL ROUNDS COMPLETE!", 0, 300);
            rcm.watchForCoinsText = Label("WatchForCoinsText", rcm.roundCompleteHUD.transform, "Watch an ad for 5 tokens", 0, 100);
            Btn("ButtonRoundCompleteExit", rcm.roundCompleteHUD.transform, "CONTINUE", rcm.ExitRoundComplete, -200, -300);
            Btn("ButtonRoundCompleteNoAd", rcm.roundCompleteHUD.transform, "NO THANKS", rcm.ExitRoundCompleteNoAd, 200, -300);
            Btn("ButtonFinalExit", rcm.finalRoundCompleteHUD.transform, "CONTINUE", rcm.ExitRoundComplete, -200, -300);
            Btn("ButtonFinalNoAd", rcm.finalRoundCompleteHUD.transform, "NO THANKS", rcm.ExitRoundCompleteNoAd, 200, -300);
            rcm.ringmasterImage = Img("Ringmaster", rcm.roundCompleteHUD.transform, null, 0, 500);
            rcm.ringmasterFrames = List(new Sprite("ringmaster0"), new Sprite("ringmaster1"));
            rcm.textAnimator = Add<Animator>(rcm.roundCompleteHUD);
            // SpriteSwitcher sits on its own child object and draws into a sibling image. The
            // Rotater added to that child gives it vRotate (0, 0, 45), about the z axis.
            SpriteSwitcher switcher = Add<SpriteSwitcher>(Obj("Sunburst", rcm.roundCompleteHUD.transform));
            switcher.spriteDest = Img("SunburstImage", rcm.roundCompleteHUD.transform);
            switcher.spriteList = List(new Sprite("sunburst0"), new Sprite("sunburst1"));
            Add<Rotater>(switcher.gameObject).vRotate = new Vector3(0, 0, 45);

            GameObject tutorial = Panel("Tutorial", hud.transform);
            tut.mainObj = tutorial;
            tut.anim = Add<Animator>(tutorial);
            // The first entry is null, so tutorialItems index 0 holds null and the texts start at
            // index 1.
            string[] tutorialTexts = { null, "Tap a card to play", "Your rounds are here", "Swipe to change round", "Tap CLUES for help",
                "Clues cost tokens", "Drag to spin the star", "Tap GUESS to answer", "Stuck? Ask for help", "Tap TOPICS to change topic" };
            foreach (string t in tutorialTexts)
                tut.tutorialItems.Add(t == null ? null : Label("Tutorial" + (tut.tutorialItems.Count), tutorial.transform, t).gameObject);
            // Every tutorial text starts inactive, skipping the null entry.
            foreach (GameObject item in tut.tutorialItems)
                if (item != null) item.SetActive(false);
            Btn("ButtonNextTutorial", tutorial.transform, "NEXT", tut.NextTutorial, 0, -600);

            // The share screen, captured by its own camera.
            ScreenGrabManager grab = Add<ScreenGrabManager>(Obj("ScreenGrabManager", game, false));
            gm.screengrabManager = grab;
            grab.viewCamera = Add<Camera>(Obj("ShareCamera", game));
            ShareParts share = ShareScreen("Share", grab.transform, grab.viewCamera, game);
            grab.canvas = share.canvas;
            grab.guessyText = share.guessy;
            grab.titleText = share.title;
            grab.answerPatternText = share.pattern;
            grab.answerPanel = share.answer;
            grab.cluePanelList = share.panels;
            grab.clueCameraPosition = share.positions;

            // Cutscenes.
            GameObject cutRoot = Obj("Cutscenes", game);
            // One CameraShake on the main camera is shared by every cutscene. The Prefabs object
            // is inactive, so templates placed under it stay out of the active hierarchy.
            CameraShake shake = Add<CameraShake>(cam.gameObject);
            GameObject prefabs = Obj("Prefabs", game, false);
            for (int i = 0; i < cutNames.Length; i++)
                csm.cutscenes.Add(Cutscene(cutNames[i], i, cutRoot.transform, shake, prefabs.transform));

            GameObject toggleParticles = Obj("ToggleParticles", game);
            ToggleParticleSystem tps = Add<ToggleParticleSystem>(toggleParticles);
            tps.particlesystems.Add(Particles("Sparkles", toggleParticles.transform));
            Btn("ButtonToggleParticles", hud.transform, "SPARKLE", tps.ToggleButtonPressed, -450, 700);

            // These three canvases are the ones built with true as the last Canvas argument. The
            // HUD canvas's raycaster is not collected.
            gm.raycastList = List(roundCanvas.GetComponent<GraphicRaycaster>(), clueCanvas.GetComponent<GraphicRaycaster>(), keyCanvas.GetComponent<GraphicRaycaster>());
        }

        /// <summary>
        /// Builds one cutscene under an inactive object named after it. It gets its own
        /// ParticleVOX, audio entries name + Music and name + Hit, and generic events that hold the
        /// shared shake and an inactive particle system. A three-second clip becomes the Animator's
        /// default at the end. Invader and Disco receive extra parts.
        /// </summary>
        static Cutscene Cutscene(string name, int index, Transform parent, CameraShake shake, Transform prefabs)
        {
            GameObject obj = Obj("Cutscene_" + name, parent, false);
            Cutscene cs = new Cutscene { cutsceneObj = obj };
            cs.mainParticles = Add<ParticleVOX>(Obj(name + "VOX", obj.transform));
            cs.mainParticles.mainSystem = Particles(name + "VoxMain", cs.mainParticles.transform);
            cs.mainParticles.clueSystem = Particles(name + "VoxClue", cs.mainParticles.transform, false);
            Cutscene_Audio audio = Add<Cutscene_Audio>(obj);
            audio.audioList = List(name + "Music", name + "Hit");
            CutsceneEvents_Generic events = Add<CutsceneEvents_Generic>(obj);
            events.cameraShake = shake;
            events.particleSystemList.Add(Particles(name + "Particles", obj.transform, false));
            // The events run Play_0 at 0, particles at 0.5, the shake at 1, Play_1 at 1.5 and
            // EndCutscene at 3. Their receivers sit on obj, which also gets the Animator.
            AnimationClip clip = new AnimationClip("Cutscene_" + name, 3f).Event(0f, "Play_0").Event(0.5f, "ActivateParticleSystems")
                .Event(1f, "ShakeCamera").Event(1.5f, "Play_1").Event(3f, "EndCutscene");
            if (name == "Invader")
            {
                InvaderFire fire = Add<InvaderFire>(obj);
                fire.invaderObj = Obj("Invader", obj.transform);
                fire.invaderObj.transform.localPosition = new Vector3(0, 3, 0);
                fire.audioFire = "InvaderFire";
                // The missile template is parented under the inactive Prefabs object, so the
                // template itself is never active in the hierarchy. InvaderFire holds it as
                // missilePrefab.
                GameObject missile = Obj("Missile", prefabs);
                InvaderMissile im = Add<InvaderMissile>(missile);
                im.drawSprite = Add<SpriteRenderer>(missile);
                // The same sprite is assigned to the renderer and to missileSprite.
                im.missileSprite = im.drawSprite.sprite = new Sprite("missile");
                im.explosionSprite = new Sprite("explosion");
                im.dropSpeed = 3f;
                im.explosionLife = 0.5f;
                im.explodeSFX = "InvaderExplode";
                fire.missilePrefab = missile;
                // This event is added after the chain but before the clip is handed to the
                // Animator, so only Invader's clip has FireMissile at 0.2.
                clip.Event(0.2f, "FireMissile");
            }
            if (name == "Disco")
            {
                ModelSwitcher ms = Add<ModelSwitcher>(obj);
                // Model B starts inactive. manualSwitchSFX holds one entry per model, with an
                // empty string for the first.
                ms.modelList = List(Obj("DiscoModelA", obj.transform), Obj("DiscoModelB", obj.transform, false));
                ms.manualSwitchSFX = List("", "Switch");
                ms.switchRate = 0.5f;
                ManipParticle manip = Add<ManipParticle>(obj);
                manip.ps = Particles("DiscoGrid", obj.transform);
                manip.ps.maxParticles = 125;
            }
            // The Animator is added last, once the clip is complete, and keeps it as defaultClip.
            Animator anim = Add<Animator>(obj);
            anim.defaultClip = clip;
            return cs;
        }
    }
}
