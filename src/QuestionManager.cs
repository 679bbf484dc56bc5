/*
 * Loads the question database and card sprites at startup, and then restores each question's saved
 * progress from a letter string. For both loads it tries the asset bundle when one is present and
 * allowed, and falls back to Resources otherwise. keyList keeps question IDs in load order, and
 * that order ties together questionDictionary, answerStatus, the card sprites and the character
 * positions of the saved status string. When a question is shown, InitialiseQuestionUI builds the
 * upper-case answer and an underscore pattern; typing, deleting, cursor moves and screen taps then
 * edit keyedText and keyPos and rebuild four overlay strings that are pushed to every pattern
 * Text. ProcessEnteredText compares the filled pattern with the answer and reports a correct,
 * nearly right or wrong result to GameManager and AnalyticsManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Other code reaches the one instance through Singleton&lt;QuestionManager&gt;.Instance, as
/// ForceRevealedClueVOX and ShowParticleSystems do themselves.
/// </summary>
public class QuestionManager : Singleton<QuestionManager>
{
    public Text textQuestion;       // display for the question text
    public Text textPattern;        // displays the pattern of underscores and answer text entered
    public ParticleVOX particleVoxelSystem;     // voxelized prop particle system
    /// <summary>
    /// This counts entry slots (the '_' positions of patternText), not characters of the answer.
    /// SetKeyPos clamps it to 0..maxTextEnteredLength-1, and MoveKeyPos also clamps it to
    /// keyedText.Length.
    /// </summary>
    public int keyPos;              // position in text that is keyed in by the player - clear to reset for new question
    /// <summary>
    /// ProcessPatternString recomputes this as the number of '_' in patternText, so revealed
    /// letters shrink it.
    /// </summary>
    public int maxTextEnteredLength;    // total length that the player can enter
    public RotateObject rotateObject;      // rotation spinner sof bottle spins when all clues revealed
    /// <summary>
    /// When this is true, the next LoadAnswerStatus turns every saved character into 'A' (status 0)
    /// and then clears the flag.
    /// </summary>
    public bool resetAnswerStatus;          // fake status flag -> set true to reset all celeb answers back to default play again position

    public bool debugQuestionList;         // debug feature to output question text list

    /// <summary>
    /// InitialiseQuestionUI sets this to 0, so the typewriter reveal runs once. Each finished pass
    /// decrements it, and the coroutine stops once it drops below zero.
    /// </summary>
    private int questionTextLoopCount;     // how many more times to loop the question text

    /// <summary>
    /// The loaders add to this dictionary, keyList and answerStatus together, skipping duplicate
    /// IDs, so all three always hold the same questions.
    /// </summary>
    public Dictionary<string, QuestionData> questionDictionary = new Dictionary<string, QuestionData>();    // dictionary to store QuestionDataObjects    -> Edited QMs
    /// <summary>
    /// The order is what matters: index i maps to the i-th loaded card sprite and to character i of
    /// the saved answer status string.
    /// </summary>
    public List<string> keyList = new List<string>();                                                       // a list of keys for questions ids             -> Edited QMs

    /// <summary>
    /// Because entries are added one per question alongside keyList, Count equals keyList.Count,
    /// and the status loops rely on this when they index keyList by i.
    /// </summary>
    public Dictionary<string, AnswerStatus> answerStatus = new Dictionary<string, AnswerStatus>();          // dictionary to store the answered status of the question
    public Dictionary<string, Sprite> imageDictionary = new Dictionary<string, Sprite>();                   // dictionary to store all the images

    /// <summary>
    /// GetActiveQuestionClueRevealed, OKToRevealClue, LettersRevealed and ForceRevealedClueVOX
    /// index answerStatus with this ID directly, so they expect InitialiseQuestionUI to have set
    /// the ID of a loaded question first.
    /// </summary>
    private string activeQuestionID = string.Empty;                         // ID of the question that is currently showing - clear when not showing - index of question loaded
    public string textQuestionString = string.Empty;                        // question text showing - clear when not showing

    private bool dbg_qm;                                                    // *** DEBUG ***

    public int fontCharWidth = -1;                                          // stores a calculated character width of the prog underscore text
    public bool revealAllClues;                                             // *** DEBUG *** flag for all clues to be revealed

    public List<Text> textPatterns = new List<Text>();                      // list of displays for the pattern of underscores and characters entered
    public List<Text> textPatternHighlights = new List<Text>();             // list of displays for  the highlighted pattern
    public List<Text> textPatternClueRevealed = new List<Text>();           // list of displays for the pattern of revealed characters
    public List<Text> textPatternWrongLetters = new List<Text>();           // list of displays for displaying incorrectly entered characters

    /// <summary>
    /// It is upper-cased, with '~' turned into '\n', so it lines up character for character with
    /// patternText and stResult.
    /// </summary>
    private string answerText = string.Empty;                               // the correct answer text to the question    -> Edited QMs

    /// <summary>
    /// This holds '_' for each letter still to type and keeps every other character. SetPatternText
    /// can replace it with a version in which some letters are already filled in.
    /// </summary>
    private string patternText = string.Empty;                              // the pattern of characters to enter          -> Edited QMs
    private string patternTextHighlight = string.Empty;                     // the pattern of characters highlighted       -> Edited QMs
    private string patternTextClueRevealed = string.Empty;                  // the pattern of cahracters revealed by clues -> Edited QMs
    private string patternTextWrongLetters = string.Empty;                  // the the incorrectly entered letters         -> Edited QMs

    /// <summary>
    /// stResult is patternText with the keyed characters dropped into its '_' slots in order;
    /// ProcessEnteredText compares it with answerText.
    /// </summary>
    public string stResult = string.Empty;                                     // displayed with player's entered characters
    public string stResultHighlight = string.Empty;                            // displayed with highlighting around player's entered characters
    public string stResultClueRevealed = string.Empty;                         // displayed with characters revealed by clues

    /// <summary>
    /// This holds one character per filled slot, in slot order. AddCharacter appends only when
    /// keyPos equals its length, and keyPos is clamped below maxTextEnteredLength, so it never
    /// grows past the slot count.
    /// </summary>
    public string keyedText = string.Empty;                                    // text entered by the player during the acurrent re-arrange

    public bool allowBundles = true;                                        // allow the use of asset bundles if available

    /// <summary>
    /// The order matters. Questions must load first, because the sprite mapping and the answer
    /// status decoding both walk keyList. The ready flag is set only after status has been
    /// restored.
    /// </summary>
    void Start()
    {
        bool ok = false;

        if (dbg_qm)
        {
            Debug.Log("$$$$$$$$$$$$QuestionManager START " + (Singleton<AssetManager>.Instance.cardBundle != null ? " BUNDLE OK" : "BUNDLE :-("));
            Debug.Log("$$$$$$$$$$$$QuestionManager START allowBundles " + (Singleton<AssetManager>.Instance.allowBundleLoad).ToString());
        }

        // The bundle path runs only with both a card bundle and allowBundleLoad. A false result
        // (no text asset or no questions) sends loading to Resources below.
        if (Singleton<AssetManager>.Instance.cardBundle != null && Singleton<AssetManager>.Instance.allowBundleLoad)
            ok = LoadQuestionDatabase_Bundle();

        if (dbg_qm)
            Debug.Log("$$$$$$$$$$$$QuestionManager START LoadQuestionDatabase_Bundle " + ok.ToString());

        if (!ok)
            LoadQuestionDatabase_Resources();

        bool ok2 = false;

        if (dbg_qm)
        {
            Debug.Log("$$$$$$$$$$$$QuestionManager START " + (Singleton<AssetManager>.Instance.cardBundle != null ? " BUNDLE OK" : "BUNDLE :-("));
            Debug.Log("$$$$$$$$$$$$QuestionManager START allowBundles" + Singleton<AssetManager>.Instance.allowBundleLoad.ToString());
        }

        if (Singleton<AssetManager>.Instance.cardBundle != null && Singleton<AssetManager>.Instance.allowBundleLoad)
            ok2 = LoadCardImageSprites_Bundle();

        if (dbg_qm)
            Debug.Log("$$$$$$$$$$$$QuestionManager START LoadCardImageSprites_Bundle " + ok2.ToString());

        if (!ok2)
            LoadCardImageSprites_Resources();

        // If nothing has been saved yet, this writes the current state out at once through
        // InitAnswerStatus.
        LoadAnswerStatus();

        Singleton<ManagerManager>.Instance.questionManagerReady = true;
    }

    /// <summary>
    /// This is a typewriter reveal. Every 0.06 s one more character of textQuestionString is shown,
    /// while the characters not yet shown stay as '£' (spaces stay spaces), so the line keeps its
    /// final width. For example, "AB C" at index 1 shows "A£ £" and at index 4 shows "AB C". A
    /// restarted pass begins at index 0, which is fully masked. An empty string ends the coroutine
    /// at the first tick.
    /// </summary>
    IEnumerator UpdateQuestionText()
    {
        bool bExit = false;
        int index = 1;

        string newString = string.Empty;

        while (!bExit)
        {
            yield return new WaitForSeconds(0.06f);     // rate at which to display new characters

            if (textQuestionString != string.Empty && index <= textQuestionString.Length)
            {
                newString = textQuestionString.Substring(0, index);

                string suffixString = textQuestionString.Substring(index, textQuestionString.Length - index);
                string maskedSuffix = string.Empty;

                for (int i = 0; i < suffixString.Length; i++)
                {
                    maskedSuffix += ((suffixString[i] == ' ') ? ' ' : '£');

                    // The key click sound plays only while the game is in View or Question mode.
                    if ((Singleton<GameManager>.Instance.gameMode == GameManager.GameMode.View ||
                         Singleton<GameManager>.Instance.gameMode == GameManager.GameMode.Question ) && suffixString[i] != ' ')
                        AudioManager.Play("KeyboardClick");
                }

                newString += maskedSuffix;

                textQuestion.text = newString;
                index++;

                // When the whole string has been shown, one loop is used up. With a loop count of
                // 0, the count becomes -1 and the coroutine exits.
                if (index > textQuestionString.Length)
                {
                    questionTextLoopCount--;

                    if (questionTextLoopCount < 0)
                        bExit = true;
                    else
                        index = 0;
                }
            }
            else
            {
                bExit = true;
            }
        }
    }

    public bool LoadQuestionDatabase_Bundle()
    {
        var sourceTexts = Singleton<AssetManager>.Instance.cardBundle.LoadAsset("CelebQuestionsV3") as TextAsset;

        if (sourceTexts == null)
        {
            if (dbg_qm)
                Debug.Log("$$$$$$$$$$$LoadQuestionDatabase_Bundle sourceTexts fails");

            return false;
        }

        var stringSplit = new string[] { "\r\n", "\r", "\n" };
        var lines = sourceTexts.text.Split(stringSplit, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 1; i < lines.Length; i++)
        {
            var newQuestion = new QuestionData();

            if (newQuestion.DecodeQuestionData(lines[i]))
            {
                // When IDs repeat, the first question with that ID is kept and later ones are
                // ignored.
                if (questionDictionary.ContainsKey(newQuestion.uniqueID))
                    continue;

                questionDictionary.Add(newQuestion.uniqueID, newQuestion);
                keyList.Add(newQuestion.uniqueID);
                answerStatus.Add(newQuestion.uniqueID, new AnswerStatus());
            }
        }

        if (dbg_qm)
            Debug.Log("$$$$$$$$$$$LoadQuestionDatabase_Bundle questionDictionary.Count " + questionDictionary.Count);

        // Returning false when no question decoded makes Start fall back to
        // LoadQuestionDatabase_Resources with the dictionaries still empty.
        return (questionDictionary.Count > 0);
    }

    /// <summary>
    /// Same parsing as the bundle version, but lines whose decoded uniqueID is empty are also
    /// skipped. With debugQuestionList set, each raw line is logged.
    /// </summary>
    public void LoadQuestionDatabase_Resources()
    {
        var sourceTexts = Resources.Load("CelebQuestionsV3") as TextAsset;

        var stringSplit = new string[] { "\r\n", "\r", "\n" };
        var lines = sourceTexts.text.Split(stringSplit, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 1; i < lines.Length; i++)
        {
            if (dbg_qm && debugQuestionList)
                Debug.Log(i + " " + lines[i]);

            var newQuestion = new QuestionData();

            if (newQuestion.DecodeQuestionData(lines[i]))
            {
                if (questionDictionary.ContainsKey(newQuestion.uniqueID))
                    continue;

                if (newQuestion.uniqueID != string.Empty)
                {
                    questionDictionary.Add(newQuestion.uniqueID, newQuestion);
                    keyList.Add(newQuestion.uniqueID);
                    answerStatus.Add(newQuestion.uniqueID, new AnswerStatus());
                }
            }
        }
    }

    /// <summary>
    /// Sprites are assigned to questions purely by load order: the nth sprite goes to keyList[n].
    /// Sprites past the last question are left out. Point filtering keeps the pixel-art cards sharp.
    /// </summary>
    private void LoadCardImageSprites_Resources()
    {
        // The load runs only while the dictionary is empty, so calling this again keeps the
        // existing mapping.
        if (imageDictionary.Count == 0)
        {
            Sprite[] allImages = Resources.LoadAll<Sprite>("CardImages");
            int index = 0;

            foreach (Sprite image in allImages)
            {
                if (index >= keyList.Count)
                    break;

                if (!imageDictionary.ContainsKey(keyList[index]))
                {
                    image.texture.filterMode = FilterMode.Point;
                    imageDictionary.Add(keyList[index], image);
                }

                index++;
            }
        }
    }

    /// <summary>
    /// The dictionary is cleared, and then the i-th bundle sprite is paired with keyList[i] by
    /// order until either list runs out. It returns false when the bundle has no sprites, so Start
    /// uses the Resources sprites instead.
    /// </summary>
    private bool LoadCardImageSprites_Bundle()
    {
        imageDictionary.Clear();

        if (imageDictionary.Count == 0)
        {
            Sprite[] allImages = Singleton<AssetManager>.Instance.cardBundle.LoadAllAssets<Sprite>();

            if (allImages == null)
                return false;

            if (allImages.Length == 0)
                return false;

            int index = 0;

            for (int i = 0; i < allImages.Length && index < keyList.Count; i++)
            {
                if (!imageDictionary.ContainsKey(keyList[index]))
                {
                    if (dbg_qm)
                        Debug.Log(String.Format("{0} {1} {2}", index, keyList[index], allImages[i].name));

                    imageDictionary.Add(keyList[index], allImages[i]);
                }

                index++;
            }
        }

        return (imageDictionary.Count > 0);
    }

    public void RefreshAnswerStatus()
    {
        LoadAnswerStatus();
    }

    /// <summary>
    /// The saved string holds one character per question, in keyList order. An empty string means
    /// nothing is saved yet, so the current in-memory statuses are encoded and saved instead. With
    /// resetAnswerStatus set, the string keeps its length but every character becomes 'A', for
    /// example "ACB" becomes "AAA".
    /// </summary>
    private void LoadAnswerStatus()
    {
        string loadCache = Singleton<SaveManager>.Instance.GetSavedAS();

        if (dbg_qm)
            Debug.Log(">>>>>>>Question Manager LoadAnswerStatus '" + loadCache + "'");

        if (loadCache == string.Empty)
        {
            InitAnswerStatus();
            return;
        }

        if (dbg_qm)
            Debug.Log(">>>>>>>Question Manager resetAnswerStatus " + resetAnswerStatus);

        if (resetAnswerStatus)
        {
            string newStr = string.Empty;

            for (int i=0; i<loadCache.Length; i++)
                newStr += "A";

            loadCache = newStr;
        }

        resetAnswerStatus = false;

        InitAnswerString(loadCache);
    }

    /// <summary>
    /// This sets the flag and reloads, so every question is decoded as status 0 from the saved
    /// string's length.
    /// </summary>
    public void ResetAnswerStatus()
    {
        resetAnswerStatus = true;
        LoadAnswerStatus();
    }

    /// <summary>
    /// Character i decodes as its code minus 65 and goes to keyList[i], so 'A' is 0 and 'C' is 2.
    /// Questions beyond the end of the string get 0. For example, "AC" with three questions gives
    /// 0, 2, 0. An empty string takes the InitAnswerStatus path instead.
    /// </summary>
    private void InitAnswerString(string answerString)
    {
        string msg = string.Empty;

        if (answerString == string.Empty)
        {
            InitAnswerStatus();
            return;
        }

        for (int i = 0; i < answerStatus.Count; i++)
        {
            int value = 0;

            if (i < answerString.Length)
                value = Convert.ToInt32(answerString[i]) - 65;

            if (answerStatus.ContainsKey(keyList[i]))
            {
                msg += keyList[i] + " " + value + ",";
                answerStatus[keyList[i]].SetStatus(value);
            }
        }

        if (dbg_qm)
            Debug.Log(msg);
    }

    /// <summary>
    /// This is the inverse of InitAnswerString: status n becomes the character 65 + n, so status 2
    /// becomes 'C'. The result has one character per question in keyList order.
    /// </summary>
    public string GetAnswerStatusString()
    {
        string answerString = string.Empty;

        for (int i = 0; i < answerStatus.Count; i++)
        {
            char newChar = Convert.ToChar(65 + answerStatus[keyList[i]].GetStatus());

            answerString += newChar;
        }

        return answerString;
    }

    /// <summary>
    /// Each status object is reset first, and then ResetAnswerStatus decodes the saved string as
    /// all 'A'.
    /// </summary>
    public void ForceResetAnswerStatus()
    {
        for (int i = 0; i < answerStatus.Count; i++)
        {
            answerStatus[keyList[i]].ResetStatus();
        }

        ResetAnswerStatus();
    }

    /// <summary>
    /// The current statuses are encoded, decoded back into the same objects, and then persisted.
    /// LoadAnswerStatus uses this when nothing has been saved yet.
    /// </summary>
    private void InitAnswerStatus()
    {
        string initStr = GetAnswerStatusString();

        InitAnswerString(initStr);

        SaveAnswerStatus();
    }

    /// <summary>
    /// SetHasBeenAnswered, RevealClue and InitAnswerStatus call this, and it ends in
    /// SaveManager.SaveData().
    /// </summary>
    private void SaveAnswerStatus()
    {
        string answerString = string.Empty;

        for (int i = 0; i < answerStatus.Count; i++)
        {
            char newChar = 'A';

            if (answerStatus.ContainsKey(keyList[i]))
                newChar = Convert.ToChar(65 + answerStatus[keyList[i]].GetStatus());

            answerString += newChar;
        }

        if (dbg_qm)
            Debug.Log(":::::::::::::::::::::::::::::::::::::::::::::::::::SaveAnswerStatus (QuestionManager) calls SaveManager.Instance.SaveData()");

        Singleton<SaveManager>.Instance.SaveData();
    }   

    // ---------------------------------------------------------------------------------------------------------------

    public void ClearWrongLetterHighlight()
    {
        patternTextWrongLetters = string.Empty;

        for (int i = 0; i < textPatternWrongLetters.Count; i++)
        {
            if (textPatternWrongLetters[i] != null)
                textPatternWrongLetters[i].text = string.Empty;
        }
    }
    
    /// <summary>
    /// The four lists are stacked overlay layers. Every Text in a list gets the same string, and
    /// unassigned (null) entries are skipped.
    /// </summary>
    private void SetTextPattern(string _text, string _textHighlight, string _clueHighlight, string _wrongLetters)
    {
        for (int i = 0; i < textPatterns.Count; i++)
        {
            if (textPatterns[i] != null)
                textPatterns[i].text = _text;
        }
        for (int i = 0; i < textPatternHighlights.Count; i++)
        {
            if (textPatternHighlights[i] != null)
                textPatternHighlights[i].text = _textHighlight;
        }
        for (int i = 0; i < textPatternClueRevealed.Count; i++)
        {
            if (textPatternClueRevealed[i] != null)
                textPatternClueRevealed[i].text = _clueHighlight;
        }
        for (int i = 0; i < textPatternWrongLetters.Count; i++)
        {
            if (textPatternWrongLetters[i] != null)
                textPatternWrongLetters[i].text = _wrongLetters;
        }
    }

    /// <summary>
    /// The active ID is stored even when no question is found; in that case nothing else changes
    /// and null is returned. The question text is set in full and then masked and revealed by the
    /// coroutine.
    /// </summary>
    public QuestionData InitialiseQuestionUI(string _ID)
    {
        activeQuestionID = _ID;
        QuestionData question = GetQuestionData(activeQuestionID);

        if (question != null)
        {
            if (textQuestion != null)
            {
                textQuestion.text = question.question;
                textQuestionString = question.question;
                questionTextLoopCount = 0;

                StartCoroutine(UpdateQuestionText());
            }
            // Normalising the answer keeps it aligned with the pattern. For example, "Ab~C" gives
            // answerText "AB\nC" and patternText "__\n_".
            answerText = question.answer;
            answerText = answerText.ToUpper();
            answerText = answerText.Replace('~', '\n');

            // Both patterns are built from the raw answer. GetTextPattern also turns '~' into
            // '\n', and the highlight uses the current keyPos.
            patternText = GetTextPattern(question.answer);
            patternTextHighlight = GetHighlightTextPattern(question.answer);
            // This clears the previous question's revealed letters so they do not show over the
            // new pattern.
            patternTextClueRevealed = stResultClueRevealed = string.Empty;

            // maxTextEnteredLength must be recomputed for this question before any cursor clamping
            // happens.
            ProcessPatternString();

            SetTextPattern(patternText, patternTextHighlight, patternTextClueRevealed, patternTextWrongLetters);

            // Panels are matched to clues by index. A panel with no matching clue keeps its old
            // clue text, but still gets its revealed state from the question's status.
            for (int i = 0; i < Singleton<ClueManager>.Instance.cluePanels.Count; i++)
            {
                if (Singleton<ClueManager>.Instance.cluePanels[i] != null)
                {
                    if (question.clueList.Count > i)
                    {
                        Singleton<ClueManager>.Instance.cluePanels[i].SetClue(question.clueList[i]);
                    }

                    bool isClueRevealed = false;
                    if (answerStatus.ContainsKey(activeQuestionID))
                        isClueRevealed = answerStatus[activeQuestionID].GetRevealedClue(i);

                    Singleton<ClueManager>.Instance.cluePanels[i].InitPanel(isClueRevealed);
                }
            }

            if (particleVoxelSystem != null)
            {
                particleVoxelSystem.LoadVoxels(question);
            }

            return question;
        }

        return null;
    }

    /// <summary>
    /// This indexes answerStatus without checking, so the active ID must be a loaded question or a
    /// KeyNotFoundException is thrown.
    /// </summary>
    public bool GetActiveQuestionClueRevealed(int clueIndex)
    {
       return (answerStatus[activeQuestionID].GetRevealedClue(clueIndex));
    }

    /// <summary>
    /// The result is rebuilt from the raw answer, so it ignores revealed letters and typed text.
    /// </summary>
    public string GetActiveTextPattern()
    {
        QuestionData question = GetQuestionData(activeQuestionID);
        if (question != null)
        {
            return (GetTextPattern(question.answer));
        }
        return string.Empty;
    }

    /// <summary>
    /// Letters become '_', '~' becomes '\n', and anything else is copied. For example, "Jo-Ann~X"
    /// gives "__-___\n_".
    /// </summary>
    private string GetTextPattern(string answertext)
    {
        string pattern = string.Empty;

        for (int i = 0; i < answertext.Length; i++)
        {
            if (Char.IsLetter(answertext[i]))
                pattern += "_";
			else if (answertext[i] == '~')
                pattern += "\n";
            else
                pattern += answertext[i];
        }

        return pattern;
    }

    /// <summary>
    /// Only the letter slot whose count equals keyPos gets '_'; other letters and characters become
    /// spaces, and '~' becomes '\n'. For example, "AB C" with keyPos 1 gives " _  ".
    /// </summary>
    private string GetHighlightTextPattern(string answertext)
    {
        string pattern = string.Empty;
        int slotIndex = 0;

        for (int i = 0; i < answertext.Length; i++)
        {
            if (Char.IsLetter(answertext[i]))
            {
                if (slotIndex == keyPos)
                    pattern += "_";
                else
                    pattern += " ";

                slotIndex++;
            }
            else if (answertext[i] == '~')
            {
                pattern += "\n";
            } 
            else
            {
                pattern += " ";
            }
        }

        return pattern;
    }

    public QuestionData GetActiveQuestionData()
    {
        return GetQuestionData(activeQuestionID);
    }

    public QuestionData GetQuestionData(string key)
    {
        if (questionDictionary.ContainsKey(key))
            return questionDictionary[key];

        return null;
    }

    /// <summary>
    /// Unknown keys count as not answered.
    /// </summary>
    public bool HasBeenAnswered(string key)
    {
        if (answerStatus.ContainsKey(key))
        {
            return answerStatus[key].GetAnswered();
        }

        return false;
    }

    /// <summary>
    /// Unknown keys are ignored. Otherwise RoundManager is told about the key whatever the flag
    /// value is, and the status is saved at once.
    /// </summary>
    public void SetHasBeenAnswered(string key, bool _answered)
    {
        if (answerStatus.ContainsKey(key))
        {
            answerStatus[key].SetAnswered(_answered);

            Singleton<RoundManager>.Instance.SetQuestionAnswered(key);

            SaveAnswerStatus();
        }
    }

    public int QuestionCount()
    {
        return keyList.Count;
    }

    public int GetTotalQuestionsAnswered()
    {
        int qAns = 0;

        for (int i = 0;i < keyList.Count; i++)
        {
            if (HasBeenAnswered(keyList[i]))
                qAns++;
        }

        return qAns;
    }

    /// <summary>
    /// The result is answered over total, for example "3/40".
    /// </summary>
    public string GetAnsweredString()
    {
        int qAns = 0;

        for (int i = 0; i < keyList.Count; i++)
        {
            if (HasBeenAnswered(keyList[i]))
                qAns++;
        }

        return string.Format("{0}/{1}", qAns, keyList.Count);
    }

    // ---------------------------------------------------------------------------------------------------------------

    private void ProcessPatternString()
    {
        maxTextEnteredLength = 0;

        for (int i = 0; i < patternText.Length; i++)
        {
            if (patternText[i] == '_')
                maxTextEnteredLength++;
        }
    }

    /// <summary>
    /// With the cursor past the last typed character, the character before it is deleted; otherwise
    /// the character under the cursor is deleted and later characters shift left one slot. For
    /// example, "ABC" with keyPos 3 becomes "AB" and the cursor moves back to 2, while keyPos 1
    /// gives "AC" with the cursor staying at 1. One or zero characters are simply cleared.
    /// </summary>
    public void RemoveCharacter()
    {
        if (keyedText.Length > 1)
        {
            if (keyPos >= keyedText.Length)
                keyedText = keyedText.Remove(keyPos - 1, 1);
            else
                keyedText = keyedText.Remove(keyPos, 1);
        }
        else
        {
            keyedText = string.Empty;
        }

        if (keyPos >= keyedText.Length)
            MoveKeyPos(-1);

        ProcessEnteredText(false, true);
    }

    /// <summary>
    /// Unlike MoveKeyPos, this clamps only to the slot range and not to keyedText.Length. It then
    /// redraws all layers without a correctness check.
    /// </summary>
    private void SetKeyPos(int newPos)
    {
        keyPos = newPos;
        keyPos = Mathf.Clamp(keyPos, 0, maxTextEnteredLength - 1);

        GetHighlightTextPattern_Entered();
        GetTextPattern_Entered();
        SetTextPattern(
            stResult,
            stResultHighlight,
            stResultClueRevealed,
            patternTextWrongLetters);
    }

    /// <summary>
    /// Clamping first to the slot range and then to the typed length lets the cursor sit at most
    /// one slot past the last typed character. For example, with 5 slots, "AB" and keyPos 1, moving
    /// by 3 gives 4, which then clamps to 2.
    /// </summary>
    public void MoveKeyPos(int moveby)
    {
        keyPos += moveby;
        keyPos = Mathf.Clamp(keyPos, 0, maxTextEnteredLength - 1);
        keyPos = Mathf.Clamp(keyPos, 0, keyedText.Length);

        GetHighlightTextPattern_Entered();
        GetTextPattern_Entered();
        SetTextPattern(
            stResult,
            stResultHighlight,
            stResultClueRevealed,
            patternTextWrongLetters);
    }
        
    public void InsertChar(char newChar, int pos)
    {
    }
    
    /// <summary>
    /// A character typed in the middle overwrites the one in that slot rather than inserting, so
    /// the length grows only at the end. The cursor then advances, and the display is redrawn
    /// without checking the answer.
    /// </summary>
    public void AddCharacter(char newChar)
    {
        if (keyPos == keyedText.Length)
        {
            keyedText = keyedText + newChar;
        }
        else
        {
            char[] keyedChars = keyedText.ToCharArray();
            
            if (keyPos < keyedChars.Length)
            {
                keyedChars[keyPos] = newChar;
                keyedText = new string(keyedChars);
            }
        }
        
        MoveKeyPos(1);

        ProcessEnteredText(false, true);
    }

    /// <summary>
    /// Keyed characters fill the '_' slots left to right, and revealed letters in the pattern are
    /// kept and skipped over. For example, the pattern "_A_" with keyed "BC" gives "BAC", and "__
    /// _" with "AB" gives "AB _".
    /// </summary>
    private void GetTextPattern_Entered()
    {
        System.Text.StringBuilder pattern = new System.Text.StringBuilder(patternText);
        System.Text.StringBuilder entered = new System.Text.StringBuilder(keyedText);

        int slotIndex = 0;
        
        stResult = string.Empty;
        
        for (int i = 0; i < pattern.Length; i++)
        {
            if (pattern[i] == '_')
            {
                if (entered.Length > slotIndex)
                {
                    stResult += entered[slotIndex];
                    slotIndex++;
                }
                else
                {
                    stResult += pattern[i];
                }
            }
            else
            {
                stResult += pattern[i];
            }
        }
    }

    private void GetHighlightTextPattern_Entered()
    {
        // The cursor highlight is shown only while answering an unanswered question. Once the
        // question is answered, the clue overlay is cleared too.
        if (Singleton<GameManager>.Instance.gameMode != GameManager.GameMode.Question ||
            HasBeenAnswered(activeQuestionID))
        {
            if (HasBeenAnswered(activeQuestionID))
                stResultClueRevealed = string.Empty;

            stResultHighlight = string.Empty;
            return;
        }

        System.Text.StringBuilder pattern = new System.Text.StringBuilder(patternText);
        System.Text.StringBuilder entered = new System.Text.StringBuilder(keyedText);

        int slotIndex = 0;

        stResultHighlight = string.Empty;

        // Only the slot at keyPos shows anything: the typed character, or '_' when that slot is
        // empty. Other slots and revealed letters become spaces, while any other character, such
        // as a space, newline or digit, is copied to keep the layout.
        for (int i = 0; i < pattern.Length; i++)
        {
            if (pattern[i] == '_')
            {
                if (slotIndex == keyPos)
                {
                    if (entered.Length > slotIndex)
                    {
                        stResultHighlight += entered[slotIndex];
                    }
                    else
                    {
                        stResultHighlight += pattern[i];
                    }
                }
                else
                {
                    stResultHighlight += " ";
                }

                slotIndex++;
            }
            else if (Char.IsPunctuation(pattern[i]) || Char.IsLetter(pattern[i]))
            {
                stResultHighlight += " ";
            }
            else
            {
                stResultHighlight += pattern[i];
            }
        }
    }

    public void CheckForCorrectAnswer()
    {
        ProcessEnteredText(true, true);
    }

    /// <summary>
    /// This is true when every slot has a typed character.
    /// </summary>
    public bool IsEnteredTextFull()
    {
        return (keyedText.Length == maxTextEnteredLength);
    }

    /// <summary>
    /// stResult is set to the answer and the pattern rebuild is skipped, which would otherwise
    /// overwrite stResult from patternText and keyedText before the check.
    /// </summary>
    public void ForceCorrectAnswerGiven()
    {
        stResult = answerText;

        SetTextPattern(answerText, string.Empty, string.Empty, string.Empty);

        ProcessEnteredText(true, false);
    }

    /// <summary>
    /// The check uses stResult as it stands before this call rebuilds it, so callers rebuild it
    /// first (AddCharacter does this through MoveKeyPos). The first correct result marks the
    /// question answered, saves it and notifies the game and analytics; repeat correct results do
    /// nothing more. A wrong result is reported only once no '_' remains, meaning every slot is
    /// filled.
    /// </summary>
    private bool ProcessEnteredText(bool docorrectcheck = false, bool doGetTextEntered = true)
    {
        bool correct = false;
        bool nearlyRight = false;

        if (answerText != string.Empty && docorrectcheck)
        {
            correct = stResult == answerText;

            if (correct)
            {
                if (!HasBeenAnswered(activeQuestionID))
                {
                    SetHasBeenAnswered(activeQuestionID, true);

                    Singleton<GameManager>.Instance.CorrectAnswerGiven();
                    Singleton<AnalyticsManager>.Instance.AM_GiveAnswerCorrect(activeQuestionID, answerStatus[activeQuestionID].GetClueRevealedCount());
                }
            }
            else
            {
                if (!stResult.Contains("_"))
                {
                    Singleton<AnalyticsManager>.Instance.AM_GiveAnswerIncorrect(
                        activeQuestionID,
                        answerStatus[activeQuestionID].GetClueRevealedCount(),
                        stResult);

                    // A close miss triggers the "give you that" response when auto-correct is
                    // enabled and the "almost" response otherwise; anything farther off is a plain
                    // incorrect answer.
                    nearlyRight = CheckNearlyRight(stResult, answerText);
                    if (nearlyRight)
                    {
                        if (Singleton<SettingsManager>.Instance.bAutoCorrectEnabled)
                        {
                            Singleton<GameManager>.Instance.IncorrectAnswerGiven_GiveYouThat();
                        }
                        else
                        {
                            Singleton<GameManager>.Instance.IncorrectAnswerGiven_Almost();
                        }                          
                    }
                    else
                    {
                        Singleton<GameManager>.Instance.IncorrectAnswerGiven();
                    }
                }
            }
        }

        if (doGetTextEntered)
        {
            GetHighlightTextPattern_Entered();
            GetTextPattern_Entered();
        }

        // A correct answer removes the cursor and clue overlays so only the answer text shows.
        if (correct)
        {
            stResultHighlight = string.Empty;
            stResultClueRevealed = string.Empty;
		}

		// The wrong-letter layer is cleared on every call and refilled only after a nearly right
		// answer.
		patternTextWrongLetters = string.Empty;
		if (nearlyRight)
		{
			// Display incorrect entered letters at correct positions,
			// prompting player to correct 
			patternTextWrongLetters = GetNearlyRightIncorrectLettersString(answerText, stResult);
		}

        SetTextPattern(
            stResult, 
            stResultHighlight, 
            stResultClueRevealed, 
            patternTextWrongLetters);

        return correct;
    }

    private string GetNearlyRightIncorrectLettersString(string correctAns, string givenAns)
    {
		// Display incorrectly entered letters at the positions where they were entered.
		// Correct letters entered are not displayed, they're already in place.
		// This provides the player a simple way to correct mistakes.
		// The letters displayed here exactly match the size of the letters in the other text objects,
		// they are rendered exactly over the top (which are visible to show player which letters are
		// wrong), but placed at the exact position of the correct letter, prompting player to rectify.

		// Create incorrect entered letters string, append with spaces so item can be used as a text object.

        string combineString = string.Empty;

        // givenAns is indexed at every position of correctAns, so both must be the same length
        // with newlines in the same places, as stResult is when built from the answer's own
        // pattern. For example, "CAT" against "CUT" gives " U ".
        for (int i = 0; i < correctAns.Length; i++)
        {
			if (correctAns[i] == '\n')
			{
				combineString += '\n';
			}
            else
            {
				combineString += (correctAns[i] == givenAns[i] ? ' ' : givenAns[i]);
			}
        }

        return combineString;
    }

    private bool CheckNearlyRight(string correctAns, string givenAns)
    {
        // Line breaks are removed so that layout does not affect similarity. The strings are then
        // compared case-sensitively with four FuzzyString metrics at Strong tolerance.
        correctAns = correctAns.Replace("\n", string.Empty);
        givenAns = givenAns.Replace("\n", string.Empty);

        List<FuzzyString.FuzzyStringComparisonOptions> options = new List<FuzzyString.FuzzyStringComparisonOptions>();

        options.Add(FuzzyString.FuzzyStringComparisonOptions.UseJaccardDistance);
        options.Add(FuzzyString.FuzzyStringComparisonOptions.UseOverlapCoefficient);
        options.Add(FuzzyString.FuzzyStringComparisonOptions.UseLongestCommonSubsequence);
        options.Add(FuzzyString.FuzzyStringComparisonOptions.UseHammingDistance);

        options.Add(FuzzyString.FuzzyStringComparisonOptions.CaseSensitive);

        bool areSimilar = FuzzyString.ComparisonMetrics.ApproximatelyEquals(
            givenAns,
            correctAns,
            FuzzyString.FuzzyStringComparisonTolerance.Strong,
            options.ToArray());

        return areSimilar;
    }

    /// <summary>
    /// _revealed is an answer pattern with some letters filled in and '_' for the rest. The clue
    /// layer shows only the letters, so "_A_" shows " A ".
    /// </summary>
    public void SetRevealedLetters(string _revealed)
    {
        // for _ to be space
        stResultClueRevealed = _revealed.Replace("_", " ");

        SetPatternText(_revealed);
    }

    /// <summary>
    /// Typed text is cleared because it was mapped onto the old '_' positions. The slot count is
    /// recomputed before redrawing.
    /// </summary>
    public void SetPatternText(string _patternText)
    {
        patternText = _patternText;
        keyedText = string.Empty;

        ProcessPatternString();

        ProcessEnteredText(false, true);
    }

    /// <summary>
    /// Using the answer as both pattern and typed text leaves no '_' slots, so maxTextEnteredLength
    /// becomes 0. stResult is set to the answer first, as in ForceCorrectAnswerGiven, so the check
    /// below passes.
    /// </summary>
    public void RevealAnswer()
    {
        // Using the answer as the pattern leaves no slots, so the rebuild reproduces the answer
        // and the check succeeds.
        patternText = answerText;
        keyedText = answerText;
        stResult = answerText;

        ProcessPatternString();

        ProcessEnteredText(true, true);
    }

    /// <summary>
    /// The answer is shown with all overlay layers blank, and the typing state is cleared.
    /// </summary>
    public void SetAnsweredText()
    {
        patternText = string.Empty;
        keyedText = string.Empty;

        SetTextPattern(answerText, string.Empty, string.Empty, string.Empty);
    }

    /// <summary>
    /// This clears typing and puts the cursor back on the first slot, then redraws without checking
    /// the answer.
    /// </summary>
    public void ResetTextEntered()
    {
        keyedText = string.Empty;
        keyPos = 0;

        ProcessPatternString();
        ProcessEnteredText(false, true);
    }

    /// <summary>
    /// Unity's object test skips the call when no spinner is assigned or it has been destroyed.
    /// </summary>
    public void ResetRotater(bool bResetRotation = true)
    {
        if (rotateObject)
        {
            rotateObject.DisableSpin(bResetRotation);
        }
    }

    /// <summary>
    /// Clues unlock in order: clue 0 always, and clue n only after clue n-1 is revealed, so clue 2
    /// needs clue 1. This expects the active question to have a status entry.
    /// </summary>
    public bool OKToRevealClue(int index)
    {
        if (index == 0)
            return true;

        return (answerStatus[activeQuestionID].GetRevealedClue(index - 1));
    }

    /// <summary>
    /// An "F" panel also marks the prop VOX revealed, a "K" panel also marks letters revealed, and
    /// other panel types mark only the clue index. Nothing changes unless the active ID is loaded.
    /// </summary>
    public void RevealClue(int index, string panelType)
    {
        if (
            answerStatus.ContainsKey(activeQuestionID) && 
            questionDictionary.ContainsKey(activeQuestionID))
        {
            answerStatus[activeQuestionID].SetRevealedClue(index, true);

            // Force VOX to reveal since the prop is on-screen
            switch (panelType)
            {
            case "F":
                answerStatus[activeQuestionID].SetRevealedClueVOX(true);
                break;
            case "K":
                answerStatus[activeQuestionID].SetRevealedLetters(true);
                break;
            }
              
            // The status is saved after each reveal except for clue index 3.
            if (index != 3)
                SaveAnswerStatus();
        }
    }

    public bool ForceRevealedClueVOX()
    {
        if (!Singleton<QuestionManager>.Instance.GetActiveQuestionData().hasProp)
            return false;

        // This is true only the first time the VOX is revealed for this question, and ClueManager
        // is told whether it is new. Questions without a prop return false and change nothing.
        bool freshlyRevealed = !(answerStatus[activeQuestionID].GetRevealedClueVOX());

        Singleton<ClueManager>.Instance.RevealClueVOX(freshlyRevealed);
        answerStatus[activeQuestionID].SetRevealedClueVOX(true);

        return freshlyRevealed;
    }

    public void ShowParticleSystems()
    {
        bool bShowVOX = false;

        if (answerStatus.ContainsKey(activeQuestionID))
        {
            // The VOX shows when it has been revealed, or when the question has a prop and is
            // already answered; with no status entry it stays hidden.
            bShowVOX = answerStatus[activeQuestionID].GetRevealedClueVOX();

            // If the clue hasn't been manually revealed via shop/adblock
            // and the prop is present for the answer, then show the VOX
            bShowVOX = bShowVOX ||

                (Singleton<QuestionManager>.Instance.GetActiveQuestionData().hasProp &&
                 answerStatus[activeQuestionID].GetAnswered());
        }

        particleVoxelSystem.ShowParticleSystems(bShowVOX);
    }

    public bool LettersRevealed()
    {
        return (answerStatus[activeQuestionID].GetRevealedLetters());
    }

    public void Explode()
    {
        particleVoxelSystem.ExplodeMe();
    }

    public string AnswerText()
    {
        return answerText;
    }

    /// <summary>
    /// This maps a tap on the pattern text to a typing slot and moves the cursor there. Only taps
    /// inside the textPattern rectangle are handled.
    /// </summary>
    public void GotoEneteredTextCharacter()
    {
        Vector3 touch = Input.mousePosition;


        if (RectTransformUtility.RectangleContainsScreenPoint(textPattern.rectTransform, touch, textPattern.canvas.worldCamera))
        {
            RectTransform cRTransform = textPattern.rectTransform;
            Vector3[] corners = new Vector3[4];
            cRTransform.GetWorldCorners(corners);
            Vector3 worldPoint = Vector3.zero;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(cRTransform, Input.mousePosition, textPattern.canvas.worldCamera, out worldPoint))
            {
                float min_dist = float.MaxValue;

                // This assumes a character grid four lines tall and 15.5 character widths across
                // the rectangle.
                float y_space = (corners[1].y - corners[0].y) / 4f;
                float x_space = (corners[3].x - corners[0].x) / 15.5f;
                                    
                string str = stResult;

                string[] lines = str.Split('\n');

                // char_count starts at -1 and also steps once at the start of each line, which
                // accounts for the '\n' between lines. This keeps st_pos an index into stResult:
                // in "AB\nCD", 'C' is index 3.
                int char_count = -1;

                int st_pos = -1;

                for (int i = 0; i < lines.Length; i++)
                {
                    char_count++;

                    for (int j = 0; j < lines[i].Length; j++)
                    {
                        // Each line is centered horizontally, and lines stack upward from the
                        // bottom edge, with the last line half a row above the bottom center
                        // ((corners[0] + corners[3]) / 2). For example, in a 5-character line, j =
                        // 0 sits two widths left of center.
                        Vector3 posx = new Vector3(j * x_space, (lines.Length - i - 0.5f) * y_space, 0);
                        posx.x -= (lines[i].Length * 0.5f - 0.5f) * x_space;
                        posx += (corners[3] + corners[0]) / 2f;
                                                    
                        float curr_dist = (posx - worldPoint).magnitude;

                        // The nearest character within 0.4 world units of the tap wins; if none is
                        // that close, st_pos stays -1 and nothing changes.
                        if (curr_dist < min_dist && curr_dist < 0.4f)
                        {
                            min_dist = curr_dist;
                            st_pos = char_count;
                        }
                        char_count++;
                    }
                }

                // Only a tap on a letter moves the cursor. Its slot is the number of letters up to
                // and including it, minus one, so 'C' in "AB\nCD" gives 2.
                int res_pos = 0;

                int search_pos = -1;

                if (st_pos < str.Length && st_pos >= 0 && Char.IsLetter(str[st_pos]))
                {
                    for (int tt = 0; tt < str.Length; tt++)
                    {
                        if (Char.IsLetter(str[tt])) search_pos += 1;

                        if (tt >= st_pos)
                        {
                            res_pos = search_pos;
                            break;
                        }
                    }
                    int res_pos_final = res_pos;

                    // Revealed letters at or before the tap are not typing slots, so each one is
                    // subtracted. With 'B' revealed in the example above, the slot becomes 1.
                    if(stResultClueRevealed.Length>0)
                    {
                        for (int tt = 0; tt <= st_pos; tt++)
                        {
                            if (Char.IsLetter(stResultClueRevealed[tt])) res_pos_final -= 1;                                
                        }
                    }
                    

                    // The result is floored at 0, and SetKeyPos then clamps it to the slot range
                    // and redraws.
                    res_pos_final = Mathf.Max(res_pos_final, 0);

                    SetKeyPos(res_pos_final);
                }
            }
        }
    }
}
