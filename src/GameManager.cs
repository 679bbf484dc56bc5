/*
 * Drives the game's screens through one current GameMode, and SetGameMode is the single place
 * where a mode change takes effect. Each change is pushed to every UITransitions found under
 * uiContainer, enables at most one GraphicRaycaster, calls the question, round and key managers
 * for that mode, and may set targetColor from the active question's background colour. The answer
 * handlers play feedback, record analytics and then switch mode. A correct answer runs as timed
 * steps: Correct, then an explosion, then back to Round. The "nearly" dialog keeps its two halves
 * in step through one shared index.
 */
using Soomla;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// Each value is a distinct bit. SetGameMode compares modes for equality and handles one mode
    /// per case, so combined values only reach the empty default branch.
    /// </summary>
    public enum GameMode
    {
        View = 0x1,
        Question = 0x2,
        Clue = 0x4,
        Facebook = 0x8,
        Twitter = 0x10,
        Round = 0x20,
        Correct = 0x40,
        ViewAnswered = 0x80,
        AnsweredExplode = 0x100,
        GiveYouThat = 0x200,
        /// <summary>
        /// Occupies the sign bit, so as an int it is negative; unchecked lets the 0x80000000
        /// literal convert.
        /// </summary>
        ForceRecalc = unchecked((int)0x80000000),
    }

    [SerializeField] public ScreenGrabManager screengrabManager;
    [SerializeField] public RotateObject rotateObject;
    [SerializeField] public Transform uiContainer;
    [SerializeField] public Animator wrongText;
    [SerializeField] public Animator rightText;
    [SerializeField] public Animator almostText;
    [SerializeField] public Animator nearlyChuck;
    [SerializeField] public Text chuckText;
    int chuckSaysIndex = 0;                            //Manages what chuck says through respective game modes 
    [SerializeField] public bool doDebugLogs;
    [SerializeField] public GameObject masterAudioPrefab;
    [SerializeField] public Button bombButton;

    /// <summary>
    /// Each bit's position matches an index in raycastList: Round is index 0, Clues index 1 and
    /// Keyboard index 2, so the inspector order of that list must follow this order.
    /// </summary>
    enum Raycasters
    {
        Round = 0x1 << 0,
        Clues = 0x1 << 1,
        Keyboard = 0x1 << 2,
    }


    public enum DBGPalette
    {
        DEFAULT,
        RED,
        DPINK,
        BPINK,
        PURPLE,
        MAUVE,
        BLUE,
        SKY,
        MINT,
        FOREST,
        LIME,
        YELLOW,
        ORANGE,
        GREY,
    }

    [SerializeField] public DBGPalette dbgPalette;

    [SerializeField] public List<UITransitions> uiTransitionsList = new List<UITransitions>();
    [SerializeField] public List<GraphicRaycaster> raycastList = new List<GraphicRaycaster>();
    public GameMode gameMode = GameMode.Round;

    List<string> chuckSays = new List<string>();
    List<string> chuckSaysReveal = new List<string>();

    /// <summary>
    /// Hashing the trigger name once lets every SetTrigger call reuse the int instead of the
    /// string.
    /// </summary>
    int triggerPlayAnim = Animator.StringToHash("PlayAnim");

    public Color defaultColor = new Color(0.37f, 0.54f, 0.8f, 1.0f);

    public Color targetColor = new Color(0.37f, 0.54f, 0.8f, 1.0f);

    public Dictionary<string, string> bgPalette = new Dictionary<string,string>();

    void Start ()
    {
        doDebugLogs = false;

        // Rebuilt from the hierarchy at start-up, so inspector entries are discarded; the true
        // argument also collects transitions on inactive children.
        uiTransitionsList.Clear();
        if (uiContainer != null)
        {  
            UITransitions[] uiTransitionsArray = uiContainer.GetComponentsInChildren<UITransitions>(true);
            foreach (var w in uiTransitionsArray)
            {
                uiTransitionsList.Add(w);
            }
        }

        // gameMode already starts as Round, so without the force flag SetGameMode would return at
        // once and the first screen would never be set up.
        SetGameMode(GameMode.Round, true);

        // Only set after the first mode change has run, so anything waiting on this flag sees a
        // GameManager whose UI is already in Round.
        ManagerManager.Instance.gameManagerReady = true;

        InitialisePalette();


        // Chuck Dialog
        chuckSays.Add("hmmmm....##                   ");
        // Each reveal line repeats the matching entry in chuckSays and adds its ending; "##"
        // becomes two line breaks when shown. The two lists must be added in pairs so one index
        // selects a matching pair.
        chuckSaysReveal.Add("hmmmm....##I'll give you that!");
        chuckSays.Add("Well......##                           ");
        chuckSaysReveal.Add("Well......##That's close enough for me!");
        chuckSays.Add("I'm feeling kind.##                ");
        chuckSaysReveal.Add("I'm feeling kind.##I'll accept that");
        chuckSays.Add("Can we take that?##               ");
        chuckSaysReveal.Add("Can we take that?##We'll take that");
        chuckSays.Add("Not quite..##                  ");
        chuckSaysReveal.Add("Not quite..##...but good enough");
        chuckSays.Add("I know what you mean..##                ");
        chuckSaysReveal.Add("I know what you mean..##..so that'll do!");
        chuckSays.Add("Can we accept that?##    ");
        chuckSaysReveal.Add("Can we accept that?##YES!");
        chuckSays.Add("Our survey says...##            ");
        chuckSaysReveal.Add("Our survey says...##Near enough!");
        chuckSays.Add("You know what...##               ");
        chuckSaysReveal.Add("You know what...##I'll take that!");

        // The starting line is random; because SetChuckTextA advances before reading, the first
        // line shown is the one after this index.
        chuckSaysIndex = Random.Range(0, chuckSays.Count);


    }

    /// <summary>
    /// Keys are the DBGPalette names plus GREEN, mapped to HTML hex strings. SetGameMode looks up a
    /// question's bgColor here before parsing it.
    /// </summary>
    void InitialisePalette()
    {
        // Filling only an empty dictionary means a second call does not throw on Add with an
        // existing key.
        if (bgPalette.Count == 0)
        {
            bgPalette.Add("DEFAULT", "#5E89CC");
            bgPalette.Add("RED", "#CE5E5E");
            bgPalette.Add("DPINK", "#B1648B");

            bgPalette.Add("BPINK", "#CE5EBD");
            bgPalette.Add("PURPLE", "#B55ECE");
            bgPalette.Add("MAUVE", "#8B5ECE");

            bgPalette.Add("BLUE", "#5E89CE");
            bgPalette.Add("SKY", "#6DB0AF");
            bgPalette.Add("MINT", "#5ECEA3");

            bgPalette.Add("FOREST", "#67B067");
            bgPalette.Add("LIME", "#A3CE5E");
            bgPalette.Add("YELLOW", "#ABAC65");

            bgPalette.Add("ORANGE", "#CE975E");
            bgPalette.Add("GREY", "#7E7E7E");
            bgPalette.Add("GREEN", "#00FF00");
        }


    }

    IEnumerator QuitCoRoutine()
    {
        yield return new WaitForSeconds(2f);
        Application.Quit();
    }
    /// <summary>
    /// Session data is posted first, then the app quits two seconds later, leaving time for the
    /// post; the coroutine runs only while this object stays active.
    /// </summary>
    public void QuitGame()
    {
        AnalyticsManager.Instance.AM_PostSessionData();
        StartCoroutine(QuitCoRoutine());
        if (GameManager.Instance.doDebugLogs)
        {
            Debug.Log("QuitGame");
        }
        
    }

    /// <summary>
    /// Called by name through Invoke in CorrectAnswerGiven, so the method name must match that
    /// string.
    /// </summary>
    void SetGameModeCorrect()
    {
        SetGameMode(GameMode.Correct);
    }

    public void SetGameMode(GameMode newGameMode, bool bForceRecalc = false)
    {
        if (GameManager.Instance.doDebugLogs)
        { 
            Debug.Log("SetGameMode " + newGameMode.ToString());
        }

        // A repeat request for the current mode is ignored unless forced, so the per-mode setup
        // below runs only once for each real change.
        if (gameMode == newGameMode && !bForceRecalc)
        {
            return;
        }

        // The outgoing handler sees the old mode, because gameMode is only replaced after this
        // call.
        HandleOutgoingMode(gameMode);

        GameMode old = gameMode;
        gameMode = newGameMode;

        for (int i = 0; i < uiTransitionsList.Count; i++)
        {
            if (uiTransitionsList[i] != null)
            {
                uiTransitionsList[i].SetGameModeStatus(gameMode);
            }
            else
            {
                // A null entry is only logged, not removed, so the error repeats on every later
                // mode change.
                Debug.LogError("NULL IN YOUR TRANSITIONS LIST");
            }
        }

        bool bSetColor = false;

        switch (newGameMode)
        {
            // Returning to Round hides the particles, restores the default background colour and
            // makes only the round raycaster clickable.
            case GameMode.Round :
                QuestionManager.Instance.particleVoxelSystem.Hide();
                QuestionManager.Instance.ResetRotater(true);
                // RoundManager
                RoundManager.Instance.RefreshRoundScreen();
                EnableRaycasters((int)Raycasters.Round);
                QuestionManager.Instance.ClearWrongLetterHighlight();
                targetColor = defaultColor;
            break;
            case GameMode.View:
                if (rotateObject)
                {
                    rotateObject.SetViewForQuestion();
                }
                QuestionManager.Instance.ShowParticleSystems();
                // Entered text is cleared only when a question is opened from the round screen.
                // Coming back to View from another mode, such as after a wrong guess, keeps what
                // the player typed.
                if (old == GameMode.Round)
                {
                    QuestionManager.Instance.ResetTextEntered();
                }
                QuestionManager.Instance.ClearWrongLetterHighlight();
                EnableRaycasters(0);
                bSetColor = true;
                break;
            case GameMode.ViewAnswered:
                if (rotateObject)
                {
                    rotateObject.SetViewForQuestion();
                }
                QuestionManager.Instance.ShowParticleSystems();
                QuestionManager.Instance.SetAnsweredText();
                EnableRaycasters(0);
                // Re-enables the bomb button that ExplodeAndReturnToRound disabled.
                if (bombButton)
                {
                    bombButton.interactable = true;
                }
                bSetColor = true;
                break;
            case GameMode.Question:
                if (rotateObject)
                {
                    rotateObject.SetViewForQuestion();
                }
                QuestionManager.Instance.MoveKeyPos(0);
                QuestionManager.Instance.ClearWrongLetterHighlight();
                EnableRaycasters((int)Raycasters.Keyboard);
                // Set Keys Used to False
                KeyManager.Instance.EnableKeysForQuestion();
                break;
            case GameMode.Clue:
                if (rotateObject)
                {
                    rotateObject.SetViewForQuestion();
                }
                EnableRaycasters((int)Raycasters.Clues);
                break;

            case GameMode.Correct:
                if (rotateObject)
                {
                    rotateObject.SetViewForQuestion();
                }
                QuestionManager.Instance.ShowParticleSystems();
                QuestionManager.Instance.ClearWrongLetterHighlight();
                // Correct mode disables input and schedules the explosion one second later and the
                // return to Round three seconds later.
                ExplodeAndReturnToRound(1.0f, 3.0f);

                break;
            case GameMode.GiveYouThat:
                if (rotateObject)
                {
                    rotateObject.SetViewForQuestion();
                }
                break;
            case GameMode.AnsweredExplode:
                break;
                
            default:
                break;
        }

        // Only View and ViewAnswered set bSetColor. A bgColor of "RED" becomes "#CE5E5E" and is
        // then parsed. A value that is not a key is parsed as it stands. If parsing fails,
        // targetColor keeps its previous value.
        if (bSetColor)
        {
            Color col;
            string colorString = QuestionManager.Instance.GetActiveQuestionData().bgColor;

            if (bgPalette.ContainsKey(colorString))
            {
                colorString = bgPalette[colorString];
            }
            


            if (ColorUtility.TryParseHtmlString(colorString, out col))
            {
                targetColor = col;
            }
           
        }


    }

    /// <summary>
    /// Both timers start now, so roundReturn is measured from this call, not from the explosion.
    /// Input stays off until the Round mode turns the round raycaster back on.
    /// </summary>
    public void ExplodeAndReturnToRound(float initialDelay = 1.0f, float roundReturn = 3.0f)
    {
        EnableRaycasters(0);
        QuestionManager.Instance.ResetRotater(false);
        Invoke("Explode", initialDelay);
        Invoke("ReturnToRoundAfterExplode", roundReturn);

        if (bombButton)
        {
            bombButton.interactable = false;
        }
    }

    void HandleOutgoingMode(GameMode oldGameMode)
    {
        switch (oldGameMode)
        {
            case GameMode.Round:
                break;
            case GameMode.View:
                break;
            case GameMode.ViewAnswered:
                break;
            case GameMode.Question:
                break;
            case GameMode.Clue:
                break;
            case GameMode.Correct:
            case GameMode.GiveYouThat:
                break;
            case GameMode.AnsweredExplode:
                break;

            default:
                break;
        }
    }

    void Explode()
    {
        QuestionManager.Instance.Explode();
    }

    void ReturnToRound()
    {
        SetGameMode(GameMode.Round);
    }

    void ReturnToRoundAfterExplode()
    {
        SetGameMode(GameMode.Round);
    }


    /// <summary>
    /// A raycaster is enabled only when its one bit equals the whole bitfield. For example, 4
    /// enables index 2 alone, 0 disables every one, and a combined value such as 3 matches no index
    /// and so also disables all.
    /// </summary>
    void EnableRaycasters(int bitfield)
    {
        for (int i = 0; i < raycastList.Count; i++)
        {
            if (raycastList[i] != null)
            {
                raycastList[i].enabled = ((0x1 << i) == bitfield);
            }
        }
    }

    void Update()
    {
        // Escape is skipped while the tokens dialog is open, which keeps the back action from also
        // reaching KeyManager underneath the dialog.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (ClueManager.Instance.GetTokensDialogOpen())
            {
                return;
            }
            KeyManager.Instance.HandleBackButton();
        }
    }

	/// <summary>
	/// A wrong answer sends the player back to View, where the typed text is kept, and counts both
	/// a guess and an incorrect guess.
	/// </summary>
	public void IncorrectAnswerGiven ()
    {
        AudioManager.Play("Wrong");
        wrongText.SetTrigger(triggerPlayAnim);
        SetGameMode(GameMode.View);
        AnalyticsManager.Instance.AM_SessionData_Guess();
        AnalyticsManager.Instance.AM_SessionData_GuessIncorrect();
    }

    public void IncorrectAnswerGiven_Almost()
    {
        AudioManager.Play("Wrong");
        almostText.SetTrigger(triggerPlayAnim);
        SetGameMode(GameMode.View);
        AnalyticsManager.Instance.AM_SessionData_Guess();
        AnalyticsManager.Instance.AM_SessionData_GuessIncorrect();
    }

    // Nearly Chuck.
    public void SetChuckTextA()
    {
        if (chuckText != null)
        {
            // Increment Chuck 
            chuckSaysIndex++;
            // reset chuck index.
            if (chuckSaysIndex >= chuckSays.Count)
            {
                chuckSaysIndex = 0;
            }

            // Get string
            string chuckStringA = chuckSays[chuckSaysIndex];

            // Replace with newline character.
            chuckStringA = chuckStringA.Replace('#', '\n');

            // Set text.
            chuckText.text = chuckStringA;
        }
    }

    public void SetChuckTextB()
    { 
        if (chuckText != null)
        {
            // Uses the index left by SetChuckTextA without advancing it, so the same pair's ending
            // replaces the first half.
            string chuckStringB = chuckSaysReveal[chuckSaysIndex];
            // Replace with newline character.
            chuckStringB = chuckStringB.Replace('#', '\n');
            // Set text.
            chuckText.text = chuckStringB;
        }
    
    }

    /// <summary>
    /// Unlike the other answer handlers, this one records no analytics here.
    /// </summary>
    public void IncorrectAnswerGiven_GiveYouThat()
    {
        SetChuckTextA();
        nearlyChuck.SetTrigger(triggerPlayAnim);
        SetGameMode(GameMode.GiveYouThat);
    }

    public void CorrectAnswerGiven()
    {
        AudioManager.Play("Correct");
        AnalyticsManager.Instance.AM_SessionData_Guess();
        AnalyticsManager.Instance.AM_SessionData_GuessCorrect();

        bool forceRevealedVOX = QuestionManager.Instance.ForceRevealedClueVOX();
        rightText.SetTrigger(triggerPlayAnim);
        // The switch to Correct waits 0.8 seconds when ForceRevealedClueVOX returns true,
        // otherwise 0.4 seconds. Adding the three-second return gives Round at 3.8 or 3.4 seconds
        // after the answer.
        Invoke("SetGameModeCorrect", forceRevealedVOX ? 0.8f : 0.4f);
        if (rotateObject)
        {
            rotateObject.SetViewForCorrectAnswer();
        }
    }
}
