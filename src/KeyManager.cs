/*
 * Central dispatcher for every key press: HandleButtonClick sorts the incoming string into editing
 * commands, single characters and named buttons. It forwards each to QuestionManager, GameManager,
 * ClueManager or another singleton, playing a sound for most of them. Keys flagged as keyboard
 * keys register here, which lets EnableKeysForQuestion and EnableKeysByTargetText switch them on
 * or off to match the current answer. The back and exit buttons share HandleBackButton, which
 * steps the game mode back one screen or offers to quit.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyManager : Singleton<KeyManager> {
    //Key
    public string keyedText = string.Empty;
    public string revealedText = string.Empty;
    public string combinedText = string.Empty;
    public UnityEngine.UI.Text typedText;
    public GameObject keyboard;
    /// <summary>
    /// Keys registered through RegisterKey, held without duplicates; these are the keys the enable
    /// methods act on.
    /// </summary>
    List<Key> keyList = new List<Key>();

    /// <summary>
    /// Called through HandleBackButton when leaving View, ViewAnswered or Question.
    /// </summary>
    public void Reset() {
        keyedText = string.Empty;
    }

    /// <summary>
    /// The checks run in order, so a string starting with '&lt;' is a backspace even when it is one
    /// character long, and 'Return' is caught before the length test. Examples: 'A' adds 'A',
    /// 'RightArrow' moves the cursor by +1, and 'ButtonClue_2' goes to HandleSpecialButtonPress.
    /// The first character is read before any length check, so callers pass a non-empty string.
    /// </summary>
    public void HandleButtonClick(string pressText) {
        if (pressText[0] == '<' || pressText == "Backspace") {
            AudioManager.Play("KeyboardClick");
            RemoveChar();
        } else if (pressText == "LeftArrow") {
            AudioManager.Play("KeyboardClick");
            MoveChar(-1);
        } else if (pressText == "RightArrow") {
            AudioManager.Play("KeyboardClick");
            MoveChar(+1);
        } else if (pressText == "Return") {
            GuessPressed();
        } else if (pressText.Length == 1) {
            AudioManager.Play("KeyboardClick");
            AddChar(pressText[0]);
        } else {
            HandleSpecialButtonPress(pressText);
            // Named buttons return here, so typedText is refreshed only after the editing and
            // character keys above.
            return;
        }
        if (typedText != null) {
            typedText.text = keyedText;
        }
    }

    /// <summary>
    /// An answer is checked only when QuestionManager reports that the entered text is full, and
    /// MoveKeyPos is then called with 0 after the check. A partial entry just plays the Close sound
    /// and changes nothing.
    /// </summary>
    private void GuessPressed() {
        if (Singleton<QuestionManager>.Instance.IsEnteredTextFull()) {
            AudioManager.Play("KeyboardClick");
            Singleton<QuestionManager>.Instance.CheckForCorrectAnswer();
            Singleton<QuestionManager>.Instance.MoveKeyPos(0);
        } else {
            AudioManager.Play("Close");
        }

    }

    /// <summary>
    /// Maps a multi-character button name to its action. A name not listed falls to the default
    /// case, which only logs when debug logs are on, so with them off it does nothing.
    /// </summary>
    private void HandleSpecialButtonPress(string pressText) {
        if (Singleton<GameManager>.Instance.doDebugLogs) {
            Debug.Log("SPECIAL BUTTON PRESSES " + pressText);
        }
        switch (pressText) {
            case "ButtonEnter":
                AudioManager.Play("Open");
                if (Singleton<GameManager>.Instance.doDebugLogs) {
                    Debug.Log("<ButtonEnter>");
                }
                break;
            // 'GUESS' takes the same path as the Return key, through GuessPressed.
            case "GUESS":
                GuessPressed();
                break;
            case "CLEAR":
                AudioManager.Play("KeyboardClick");
                Singleton<QuestionManager>.Instance.ResetTextEntered();
                break;
            case "ButtonSettings":
                AudioManager.Play("Open");
                if (Singleton<GameManager>.Instance.doDebugLogs) {
                    Debug.Log("<ButtonSettings>");
                }
                Singleton<SettingsManager>.Instance.ShowSettingsPanel(true);
                break;
            case "ButtonTopic":
                AudioManager.Play("Open");
                if (Singleton<GameManager>.Instance.doDebugLogs) {
                    Debug.Log("<ButtonTopic>");
                }
                Singleton<TopicManager>.Instance.ShowSelectTopicPanel(true);
                break;
            // No sound is played here; the explosion is started first, and then the mode is set to
            // AnsweredExplode.
            case "ButtonBomb":
                Singleton<GameManager>.Instance.ExplodeAndReturnToRound(0f, 2f);
                Singleton<GameManager>.Instance.SetGameMode(GameManager.GameMode.AnsweredExplode);
                break;
            case "ButtonHelp":
                AudioManager.Play("Open");
                if (Singleton<GameManager>.Instance.doDebugLogs) {
                    Debug.Log("<ButtonHelp>");
                }
                if (Singleton<GameManager>.Instance.screengrabManager) {
                    Singleton<GameManager>.Instance.screengrabManager.gameObject.SetActive(true);
                    Singleton<GameManager>.Instance.screengrabManager.SaveScreenShot();
                }
                break;
            case "ButtonBrag":
                AudioManager.Play("Open");
                if (Singleton<GameManager>.Instance.doDebugLogs) {
                    Debug.Log("<ButtonHelp>");
                }
                if (Singleton<GameManager>.Instance.screengrabManager) {
                    Singleton<GameManager>.Instance.screengrabManager.gameObject.SetActive(true);
                    Singleton<GameManager>.Instance.screengrabManager.SaveScreenShot_ShareVictory();
                }
                break;
            case "ButtonTwitter":
                AudioManager.Play("Open");
                if (Singleton<GameManager>.Instance.doDebugLogs) {
                    Debug.Log("<ButtonTwitter>");
                }
                break;
            // In Question mode this moves to the entered-text character. In ViewAnswered, Correct,
            // GiveYouThat and AnsweredExplode it does nothing. Every other mode switches to
            // Question with the Open sound.
            case "ButtonGUESS":
                if (Singleton<GameManager>.Instance.gameMode == GameManager.GameMode.ViewAnswered ||
                    Singleton<GameManager>.Instance.gameMode == GameManager.GameMode.Correct ||
                    Singleton<GameManager>.Instance.gameMode == GameManager.GameMode.GiveYouThat ||
                    Singleton<GameManager>.Instance.gameMode == GameManager.GameMode.Question ||
                    Singleton<GameManager>.Instance.gameMode == GameManager.GameMode.AnsweredExplode) {
                    if (Singleton<GameManager>.Instance.gameMode == GameManager.GameMode.Question) {
                        Singleton<QuestionManager>.Instance.GotoEneteredTextCharacter();
                    }
                } else {
                    AudioManager.Play("Open");
                    Singleton<GameManager>.Instance.SetGameMode(GameManager.GameMode.Question);
                }
                break;
            case "ButtonClue":
                AudioManager.Play("Open");
                if (Singleton<GameManager>.Instance.doDebugLogs) {
                    Debug.Log("<ButtonClue>");
                }
                Singleton<GameManager>.Instance.SetGameMode(GameManager.GameMode.Clue);
                break;
            // Back and Exit behave the same: both play Close and hand over to HandleBackButton.
            case "ButtonBack":
                AudioManager.Play("Close");
                HandleBackButton();
                break;
            case "ButtonExit":
                AudioManager.Play("Close");
                HandleBackButton();
                break;
            // Each ButtonClue_N asks ClueManager to reveal clue N, with N from 0 to 3.
            case "ButtonClue_0": //From clue panel - user asked for help in getting a clue
                Singleton<ClueManager>.Instance.RevealClue(0);
                break;
            case "ButtonClue_1": //From clue panel - user asked for help in getting a clue
                Singleton<ClueManager>.Instance.RevealClue(1);
                break;
            case "ButtonClue_2": //From clue panel - user asked for help in getting a clue
                Singleton<ClueManager>.Instance.RevealClue(2);
                break;
            case "ButtonClue_3": //From clue panel - user asked for help in getting a clue
                Singleton<ClueManager>.Instance.RevealClue(3);
                break;
            // RoundNext and RoundPrevious pass a step of +1 or -1 to RoundManager.NextRound.
            case "RoundNext":
                Singleton<RoundManager>.Instance.NextRound(+1);
                break;
            case "RoundPrevious":
                Singleton<RoundManager>.Instance.NextRound(-1);
                break;
            case "ButtonBack_Tokens":
                AudioManager.Play("Close");
                Singleton<ClueManager>.Instance.HideGetTokensPanel();
                break;
            case "ButtonWatchMovie":
                if (Singleton<GameManager>.Instance.doDebugLogs) {
                    Debug.Log("Watch Movie");
                }

                break;
            case "ButtonBuyTokens":
                if (Singleton<GameManager>.Instance.doDebugLogs) {
                    Debug.Log("Buy Tokens");
                }

                break;
            case "ButtonGetTokens":
                Singleton<ClueManager>.Instance.ShowGetTokensPanel(true);

                break;
            case "ButtonNoTokens":
                AudioManager.Play("Close");
                Singleton<ClueManager>.Instance.HideGetTokensPanel();
                break;
            // Prompt answers run whatever yes and no actions PromptBoxManager currently holds,
            // such as the quit actions set by HandleBackButton.
            case "PromptBoxYes": //From  already seen clue screen
                AudioManager.Play("Open");
                Singleton<PromptBoxManager>.Instance.DoYesAction();
                break;
            case "PromptBoxNo": //From  already seen clue screen
                AudioManager.Play("Close");
                Singleton<PromptBoxManager>.Instance.DoNoAction();
                break;
            // Each token pack button records the attempt with AnalyticsManager, passing the pack
            // index and the current token count, before asking IAPManager to buy the same pack.
            case "ButtonBuyTokens1":
                if (Singleton<GameManager>.Instance.doDebugLogs) {
                    Debug.Log("<ButtonBuyTokens1>");
                }
                Singleton<AnalyticsManager>.Instance.AM_PurchaseTokens((int)TokenPack.TINY, Singleton<ClueManager>.Instance.GetTokenCount());
                Singleton<IAPManager>.Instance.MakePurchase((int)TokenPack.TINY);
                break;
            case "ButtonBuyTokens2":
                if (Singleton<GameManager>.Instance.doDebugLogs) {
                    Debug.Log("<ButtonBuyTokens2>");
                }
                Singleton<AnalyticsManager>.Instance.AM_PurchaseTokens((int)TokenPack.SMALL, Singleton<ClueManager>.Instance.GetTokenCount());
                Singleton<IAPManager>.Instance.MakePurchase((int)TokenPack.SMALL); 
                break;
            case "ButtonBuyTokens3":
                if (Singleton<GameManager>.Instance.doDebugLogs) {
                    Debug.Log("<ButtonBuyTokens3>");
                }
                Singleton<AnalyticsManager>.Instance.AM_PurchaseTokens((int)TokenPack.MED, Singleton<ClueManager>.Instance.GetTokenCount());
                Singleton<IAPManager>.Instance.MakePurchase((int)TokenPack.MED);
                break;
            // Cutscene buttons pass the matching CutsceneEnum value as an int to CutsceneManager.
            case "ButtonCS_Disco":
                Singleton<CutsceneManager>.Instance.ActivateCutscene((int)CutsceneEnum.DISCO);
                break;
            case "ButtonCS_Lightning":
                Singleton<CutsceneManager>.Instance.ActivateCutscene((int)CutsceneEnum.LIGHTNING);
                break;
            case "ButtonCS_UFO":
                Singleton<CutsceneManager>.Instance.ActivateCutscene((int)CutsceneEnum.UFO);
                break;
            case "ButtonCS_Whirl":
                Singleton<CutsceneManager>.Instance.ActivateCutscene((int)CutsceneEnum.WHIRL);
                break;
            case "ButtonCS_Splat":
                Singleton<CutsceneManager>.Instance.ActivateCutscene((int)CutsceneEnum.SPLAT);
                break;
            case "ButtonCS_Invader":
                Singleton<CutsceneManager>.Instance.ActivateCutscene((int)CutsceneEnum.INVADER);
                break;
            case "ButtonCS_Crossy":
                Singleton<CutsceneManager>.Instance.ActivateCutscene((int)CutsceneEnum.CROSSY);
                break;
            default:
                if (Singleton<GameManager>.Instance.doDebugLogs) {
                    Debug.Log("<" + pressText + "> Unhandled button type - see key manager");
                }
                break;
        }
    }

    /// <summary>
    /// Steps back one screen based on the current game mode: View and ViewAnswered go to Round,
    /// Question and Clue go to View, and Round offers to quit. Leaving View, ViewAnswered or
    /// Question also calls Reset.
    /// </summary>
    public void HandleBackButton() {
        switch (Singleton<GameManager>.Instance.gameMode) {
            case GameManager.GameMode.View:
                //Return to Round
                Reset();
                AudioManager.Play("Close");
                Singleton<GameManager>.Instance.SetGameMode(GameManager.GameMode.Round);
                break;
            case GameManager.GameMode.ViewAnswered:
                //Return to Round
                AudioManager.Play("Close");
                Reset();
                Singleton<GameManager>.Instance.SetGameMode(GameManager.GameMode.Round);
                // This return skips the ResetTextEntered call after the switch, so entered text is
                // kept when leaving ViewAnswered.
                return;
            case GameManager.GameMode.Question:
                Reset();
                Singleton<GameManager>.Instance.SetGameMode(GameManager.GameMode.View);
                break;
            case GameManager.GameMode.Clue:
                Singleton<GameManager>.Instance.SetGameMode(GameManager.GameMode.View);
                break;
            case GameManager.GameMode.Round:

                // The quit prompt is not shown on top of an open prompt box or settings box. Yes
                // and the back action both quit; No only hides the prompt.
                if (!Singleton<PromptBoxManager>.Instance.promptBoxActive && !Singleton<SettingsManager>.Instance.settingsBoxActive) {
                    Singleton<PromptBoxManager>.Instance.ShowPromptBox(
                    "Quit?",//string popupHeaderText, 
                    "Are you sure you want to quit?",//string popupInfoText,
                    (() => Singleton<GameManager>.Instance.QuitGame()),// System.Action popupYesFunction,
                    (() => Singleton<PromptBoxManager>.Instance.HidePromptBox()),//System.Action popupNoFunction,
                    (() => Singleton<GameManager>.Instance.QuitGame()));//System.Action popupBackFunction
                }

                break;
            default:
                break;
        }
        // Reached for every mode except ViewAnswered, including Round and modes with no case of
        // their own, so the entered text is cleared after most back presses.
        Singleton<QuestionManager>.Instance.ResetTextEntered();
    }

    /// <summary>
    /// RemoveChar, MoveChar and AddChar pass straight through to QuestionManager; this class keeps
    /// no copy of the entered characters.
    /// </summary>
    public void RemoveChar() {
        Singleton<QuestionManager>.Instance.RemoveCharacter();
    }

    void MoveChar(int dir) {
        Singleton<QuestionManager>.Instance.MoveKeyPos(dir);
    }

    public void AddChar(char nextChar) {
        Singleton<QuestionManager>.Instance.AddCharacter(nextChar);
    }

    /// <summary>
    /// The Contains check keeps a key that registers twice from being listed twice.
    /// </summary>
    public void RegisterKey(Key key) {
        if (!keyList.Contains(key)) {
            keyList.Add(key);
        }
    }
    public void EnableAllKeys() {
        for (int i = 0; i < keyList.Count; i++) {
            keyList[i].EnableButton(true);
        }
    }

    /// <summary>
    /// All keys are switched on first, so keys disabled for an earlier answer come back. Then, when
    /// QuestionManager reports revealed letters, only the keys for letters in the answer stay
    /// enabled.
    /// </summary>
    public void EnableKeysForQuestion() {
        EnableAllKeys();
        if (Singleton<QuestionManager>.Instance.LettersRevealed()) {
            EnableKeysByTargetText(Singleton<QuestionManager>.Instance.AnswerText());
        }
    }

    /// <summary>
    /// Builds the distinct characters of targetText as one-character strings and enables a key only
    /// when its keyString equals one of them exactly, case included. Example: 'BOMB' gives B, O and
    /// M, so keys B, O and M are enabled and key A is disabled. A registered key whose keyString
    /// has more than one character, such as 'Backspace', matches nothing and is disabled as well.
    /// </summary>
    public void EnableKeysByTargetText(string targetText) {
        List<string> allChars = new List<string>();
        for (int i = 0; i < targetText.Length; i++) {
            string targetChar = targetText[i].ToString();
            if (!allChars.Contains(targetChar)) {
                allChars.Add(targetChar);
            }
        }

        for (int k = 0; k < keyList.Count; k++) {
            keyList[k].EnableButton(allChars.Contains(keyList[k].keyString));
        }
    }
}
