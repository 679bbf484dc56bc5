/*
 * Shows one clue slot in the question UI. On Start it fills a static cache of flag sprites, from
 * the asset bundle when allowed and otherwise from Resources, and registers itself with
 * ClueManager. InitPanel shows either the clue or a hidden placeholder with its cost, and
 * ProcessLockedOrUnlocked sets the reveal button to hidden, buyable or locked from QuestionManager
 * state. RevealClue parses clueString, which SetClue sets, as a one-letter type and a payload
 * separated by ':', and passes the payload to a handler that writes text and an optional flag icon
 * through SetPanel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CluePanel : MonoBehaviour
{
    public Text smallText; // for small clue panel fonts change from two lines to one

    public Text costText;
    public Image flagImage;
    public Image costImage;
    public bool blankFlagImage;
    public Sprite coinSprite;
    public Sprite lockSprite;
    /// <summary>
    /// The value -1 means unassigned. Start gives the panel a number from the static counter when
    /// its button has the bare "ButtonClue_" name. InitPanel uses this value to index
    /// ClueManager.panelCosts.
    /// </summary>
    public int clueIndex = -1;
    public ClueManager.ClueType clueType;
    public string clueString = string.Empty;
    public bool clueRevealed;
    public ParticleVOX particleVOX;
    public Button button;

    /// <summary>
    /// This counter is shared by every panel. Each panel with the bare prefab name takes the
    /// current value and then decrements it, so the first three such panels to start get 2, 1 and
    /// 0.
    /// </summary>
    static int clueButtonIndex = 2;
    /// <summary>
    /// Maps sprite name to sprite and is shared by all panels, so the flags are loaded once per run
    /// rather than once per panel.
    /// </summary>
    static Dictionary<string, Sprite> dictSprites = new Dictionary<string, Sprite>();

    bool LoadFlags_Bundle()
    {
        bool atLeastOne = false;
        Sprite[] sprites = Singleton<AssetManager>.Instance.cardBundle.LoadAssetWithSubAssets<Sprite>("Flag");
        if (sprites == null)
        {
            return false;
        }

        // Sprites are only added to an empty cache. Once one panel has filled it, later panels get
        // false here, fall through to LoadFlags_Resources, and that method also skips because the
        // cache is not empty.
        if (dictSprites.Count == 0)
        {
            foreach (Sprite sprite in sprites)
            {
                dictSprites.Add(sprite.name, sprite);
                atLeastOne = true;
            }
        }
        return atLeastOne;
    }

    bool LoadFlags_Resources()
    {
        Sprite[] sprites = Resources.LoadAll<Sprite>("Flag");
        bool atLeastOne = false;
        if (dictSprites.Count == 0)
        {
            foreach (Sprite sprite in sprites)
            {
                dictSprites.Add(sprite.name, sprite);
                atLeastOne = true;
            }
        }
        return atLeastOne;
    }

    public void Start()
    {
        // Find all flags in project
        bool bSuccess = false;
        // The bundle is tried only when bundle loading is allowed and the bundle exists. If it
        // yields no sprites, the "Flag" sprites under Resources are used instead.
        if (Singleton<AssetManager>.Instance.allowBundleLoad && Singleton<AssetManager>.Instance.cardBundle != null)
        {
            bSuccess = LoadFlags_Bundle();
        }
        if (!bSuccess)
        {
            LoadFlags_Resources();
        }

        if (button != null)
        {
            if (clueIndex != -1)
            {
                button.name = "ButtonClue_" + clueIndex;
                Singleton<ClueManager>.Instance.AddCluePanel(this);
            }
            if (button.name == "ButtonClue_")
            {
                // Set PanelClue prefab clue index counting down from 2: 2, 1, 0, etc.
                button.name = "ButtonClue_" + clueButtonIndex;
                clueIndex = clueButtonIndex;
                clueButtonIndex--;
                Singleton<ClueManager>.Instance.AddCluePanel(this);
            }
            else
            {
                Singleton<ClueManager>.Instance.AddCluePanel(this);
            }
        }
    }

    public void SetClue(string _clueString)
    {
        clueString = _clueString;
    }

    public void InitPanel(bool bRevealed)
    {
        // Sets the button state first, so a panel that is already revealed has its button hidden
        // before any text is drawn.
        ProcessLockedOrUnlocked();
        if (bRevealed)
        {
            // Passes false so that a prop clue reveals its voxels without being treated as new,
            // and an empty clue does not trigger a full answer reveal again.
            RevealClue(false);
        }
        else
        {
            SetPanel("???????", string.Empty);
            flagImage.gameObject.SetActive(false);

            if (costText != null)
            {
                // clueIndex must be a valid index into ClueManager.panelCosts by this point, so
                // Start or the inspector has to have set it.
                costText.text = ClueManager.panelCosts[clueIndex].ToString();
            }
        }

    }

    public void ProcessLockedOrUnlocked()
    {
        // Panels that lack a cost image, a cost sprite or a button skip the lock logic entirely
        // and keep their current button state.
        if (costImage == null || costImage.sprite == null || button == null)
        {
            return;
        }

        // There are three outcomes. An already revealed clue hides the button. A clue that may be
        // revealed shows the coin sprite and is clickable. Any other clue shows the lock sprite
        // and is disabled.
        if (Singleton<QuestionManager>.Instance.GetActiveQuestionClueRevealed(clueIndex))
        {
            button.gameObject.SetActive(false);
        }
        else if (Singleton<QuestionManager>.Instance.OKToRevealClue(clueIndex))
        {
            button.gameObject.SetActive(true);
            costImage.sprite = coinSprite;
            button.interactable = true;
        }
        else
        {
            button.gameObject.SetActive(true);
            costImage.sprite = lockSprite;
            button.interactable = false;
        }
    }

    /// <summary>
    /// Returns the type letter when a known type is handled, and an empty string otherwise. For
    /// example, "T:Line one~Line two" shows two lines and returns "T". A payload that itself
    /// contains ':' splits into more than two parts, so nothing is shown.
    /// </summary>
    public string RevealClue(bool bFreshlyRevealed = true)
    {
        string[] splitArray = clueString.Split(':');
        if (splitArray.Length == 2)
        {
            switch (splitArray[0])
            {
                case "F":
                    HandlePropFile(splitArray[1], bFreshlyRevealed);
                    return "F";
                case "T":
                    HandleTextClue(splitArray[1]);
                    return "T";
                case "N":
                    HandleNationality(splitArray[1]);
                    return "N";
                case "R":
                    HandleLetterReveal(splitArray[1]);
                    return "R";
                case "K":
                    HandleKeyFilter(Singleton<QuestionManager>.Instance.AnswerText());
                    return "K";
            }
        }
        else if (splitArray.Length == 1 && splitArray[0]==string.Empty && bFreshlyRevealed)
        {
            HandleLetterRevealAll();
        }

        return string.Empty;
    }

    void SetPanel(string smallTextString, string iconString)
    {
        if (smallText != null)
        {
            smallText.text = smallTextString;
        }
        // An empty icon is looked up under the key "BLANK", and blankFlagImage records this so
        // HideFlagImageBasedOnBlankStatus can hide the image later. If no sprite has the key, the
        // image is left as it was.
        if (iconString == string.Empty)
        {
            iconString = "BLANK";
            blankFlagImage = true;
        }
        else
        {
            blankFlagImage = false;
        }

        if (dictSprites.ContainsKey(iconString))
        {
            if (flagImage != null)
            {
                flagImage.sprite = dictSprites[iconString];

                flagImage.enabled = true;
                flagImage.gameObject.SetActive(true);
            }
        }

    }

    public void HideFlagImageBasedOnBlankStatus()
    {
        flagImage.gameObject.SetActive(!blankFlagImage);
    }

    void HandlePropFile(string _clueString, bool bFreshlyRevealed)
    {
        // Prop clues first tell ClueManager to reveal the voxel model, passing on whether this is
        // a fresh reveal, and then show their text without an icon.
        Singleton<ClueManager>.Instance.RevealClueVOX(bFreshlyRevealed);

        if (smallText != null)
        {
            string outString = _clueString.Replace("~", "\n");
            SetPanel(outString, string.Empty);
        }

    }

    void HandleTextClue(string _clueString)
    {
        if (smallText != null)
        {
            string outString = _clueString.Replace("~", "\n");
            SetPanel(outString, string.Empty);
        }
    }

    void HandleNationality(string _clueString)
    {
        // The payload has the form "icon#text". Part 0 is a sprite name in the cache and part 1 is
        // the shown text. A payload without '#' shows nothing.
        string[] splitArray = _clueString.Split('#');
        if (smallText != null && splitArray.Length > 1)
        {
            string outString = splitArray[1].Replace("~", "\n");

            SetPanel(outString, splitArray[0]);
        }
    }

    void HandleLetterReveal(string _clueString)
    {
        if (smallText != null)
        {
            string outString = _clueString.Replace("~", "\n");
            // The uppercased string is both displayed and handed to QuestionManager as the set of
            // revealed letters.
            outString = outString.ToUpper();
            SetPanel(outString, string.Empty);
            Singleton<QuestionManager>.Instance.SetRevealedLetters(outString);
        }
    }

    void HandleLetterRevealAll()
    {
        // just reveal full answer for this question - techically shouldn't need to be called directly from here
        // but it's a good backstop in case any text issues with the DIALOGUE_ tags
        Singleton<QuestionManager>.Instance.RevealAnswer();
    }

    void InitialiseKeyFilter()
    {
    }

    /// <summary>
    /// RevealClue passes the answer text here, not the clue payload. Only characters 'A' to 'Z' are
    /// kept, deduplicated and sorted. For example, "HELLO WORLD" gives H, E, L, O, W, R, D, which
    /// sorts to "Made from 'DEHLORW'". Lowercase letters and other characters are ignored.
    /// </summary>
    void HandleKeyFilter(string _clueString)
    {
        if (smallText != null)
        {
            string outString = _clueString.Replace("~", "\n");
            List<char> characters = new List<char>();

            for (int i = 0; i< outString.Length; i++)
            {
                if (outString[i] >= 'A' && outString[i] <= 'Z' 
                    && !characters.Contains(outString[i]))
                {
                    characters.Add(outString[i]);
                }
            }

            characters.Sort();
            string outputString = string.Empty;
            for (int i = 0; i< characters.Count; i++)
            {
                outputString += characters[i];
            }

            SetPanel("Made from '" + outputString + "'", string.Empty);

            // After the panel text is set, only the keys for the answer's letters are enabled and
            // the game returns to Question mode.
            Singleton<KeyManager>.Instance.EnableKeysByTargetText(Singleton<QuestionManager>.Instance.AnswerText());
            Singleton<GameManager>.Instance.SetGameMode(GameManager.GameMode.Question, false);
        }
    }
}
