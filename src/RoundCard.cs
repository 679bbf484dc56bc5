/*
 * Drives one card in a round list: its question image, its index number, star sprites, background
 * colour and a sheen effect. The card data methods set starsRevealed, where -1 means the round is
 * locked. ProcessStars and ProcessCardColor then derive sprites, colour and interactability from
 * it. OnClick opens the card's question through QuestionManager and GameManager. JustAnswered
 * starts a sheen that Update scrolls across backgroundMat until its timer has run out and a full
 * wave has passed. The sheen is tied to questionID because the card object can be refilled with
 * another question.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class RoundCard : MonoBehaviour
{
    public Image cardBackground;

    public GameObject cardSheen;
    public List<Color> colorCard = new List<Color>();

    public Image cardImage;
    public Text cardNumber;
    public Button button;

    public Sprite starOn;
    public Sprite starOff;
    public Sprite starLocked;
    public List<Image> starList = new List<Image>();
    /// <summary>
    /// -1 marks a locked card; otherwise this is the number of stars lit.
    /// </summary>
    private int starsRevealed;

    public string questionID = string.Empty;

    public Material backgroundMat;
    public float cardSheenOffset = -1.0f;
    public float sheenDuration = 5.0f;
    /// <summary>
    /// Minimum time the sheen runs; it only stops at the end of a wave once this reaches zero.
    /// </summary>
    private float sheenTimer = 5.0f;
    public float sheenSpeed = 1.5f;
    /// <summary>
    /// The question the sheen was started for, compared against questionID in Update.
    /// </summary>
    private string sheenCardID = string.Empty;

    public bool sheenActive;
    public GameObject sheenParticles;
    public ParticleSystem sheenParticleSys;

    public bool interactable = true;

    public void SetCardData(string _uniqueID, int index, int _starCount = 1, int _starsRevealed = 0, bool bRoundLocked = false)
    {
        // image
        if (Singleton<QuestionManager>.Instance.imageDictionary.ContainsKey(_uniqueID))
        {
            // If the dictionary has no entry for the ID, the previous override sprite and colour
            // are left unchanged.
            cardImage.overrideSprite = Singleton<QuestionManager>.Instance.imageDictionary[_uniqueID];
            cardImage.color = bRoundLocked ? Color.black : Color.white;
        }

        // number
        cardNumber.text = index.ToString();

        // stars
        starsRevealed = bRoundLocked ? -1 : _starsRevealed;

        this.questionID = _uniqueID;

        ProcessStars();
        ProcessCardColor();
    }

    public void SetCardDataFromQuestiondata(string _questionID, int index, bool bRoundLocked)
    {
        QuestionData data = Singleton<QuestionManager>.Instance.GetQuestionData(_questionID);
        if (data != null)
        {
            // A card has a single star, lit only if its question has been answered.
            int stars = Singleton<QuestionManager>.Instance.HasBeenAnswered(_questionID) ? 1 : 0;
            this.SetCardData(data.uniqueID, index, 1, stars, bRoundLocked);
        }
    }

    public void JustAnswered()
    {
        cardSheenOffset = -1.0f;
        sheenTimer = sheenDuration;
        sheenActive = true;
        sheenCardID = this.questionID;
        // Every answered card asks RoundManager whether the round is now complete.
        Singleton<RoundManager>.Instance.CheckRoundCompleted();
    }

    void ProcessStars()
    {
        for (int i = 0; i < starList.Count; i++)
        {
            if (starList[i] != null)
            {
                switch (starsRevealed)
                {
                    case -1:
                        {
                            starList[i].sprite = starLocked;
                            // interactable is written once per non-null star, so a card with no
                            // star images keeps its previous value.
                            interactable = false;
                            break;
                        }
                    default:
                        {
                            // For example, with starsRevealed 2, stars 0 and 1 are lit and star 2
                            // is off.
                            starList[i].sprite = starsRevealed >= (i+1) ? starOn : starOff;
                            interactable = true;
                            break;
                        }
                }
            }
        }
    }

    void ProcessCardColor()
    {
        // The index is 0 for unrevealed, 1 for at least one star and 2 for locked, so colorCard
        // needs at least three entries.
        int colorIndex = starsRevealed > 0 ? 1 : 0;
        if (starsRevealed == -1)
        {
            colorIndex = 2;
        }

        if (cardBackground != null)
        {
            cardBackground.color = colorCard[colorIndex];
        }
    }

    public void OnClick()
    {
        if (Singleton<TutorialManager>.Instance.tutorialActive)
        {
            return;
        }

        if (!interactable)
        {
            // A locked card only plays an error sound and opens nothing.
            AudioManager.Play("Wrong");
        }
        else
        {
            Singleton<AnalyticsManager>.Instance.AM_ViewCard(this.questionID);

            // The question UI is set up before the mode checks below, including when the rate-us
            // panel takes over.
            Singleton<QuestionManager>.Instance.InitialiseQuestionUI(this.questionID);
            if (Singleton<QuestionManager>.Instance.HasBeenAnswered(this.questionID))
            {
                // if previously answered
                AudioManager.Play("Open");
                Singleton<GameManager>.Instance.SetGameMode(GameManager.GameMode.ViewAnswered, false);
            }
            else if (!Singleton<RateUsManager>.Instance.ShowRateUsPanel())
            {
                // if first time view then responses will tell us what to do
                AudioManager.Play("Open");
                // Reached only when the rate-us panel was not shown. When it is shown, the view
                // mode and tutorial are skipped.
                Singleton<GameManager>.Instance.SetGameMode(GameManager.GameMode.View, false);

                // show a tutorial to accompany user actions
                Singleton<TutorialManager>.Instance.ShowQuestionTutorials();
            }
        }
    }

    private void Start()
    {
        cardSheenOffset = -1.0f;
    }

    void OnDisable()
    {
        TurnOffCard();
    }

    void TurnOffCard()
    {
        MasterAudio.StopAllOfSound("Twinkles");
        // Stops the sheen particles and sound and hides the sheen together, so they stay in step.
        sheenParticleSys.Stop();
        this.sheenActive = false;
        this.cardSheen.SetActive(false);
    }

    void Update()
    {
        // The sheen object mirrors sheenActive every frame, so clearing the flag alone hides it on
        // the next frame.
        cardSheen.SetActive(this.sheenActive);

        if (sheenActive)
        {
            // If the particles stop while the sheen is still active, they and the twinkle sound
            // are started again.
            if (!sheenParticleSys.isPlaying)
            {
                AudioManager.Play("Twinkles", 1f);
                sheenParticleSys.Play();
            }
        }
        else
        {
            if (sheenParticleSys.isPlaying)
            {
                TurnOffCard();
            }
        }

        if (sheenActive)
        {
            // this object may be reused, if this is not the original card that was marked, turn the flag off
            if (sheenCardID != this.questionID)
            {
                this.sheenActive = false;
                return;
            }

            if (Singleton<PromptBoxManager>.Instance.promptBoxActive)
            {
                this.sheenActive = false;
                return;
            }

            if (sheenTimer > 0)
            {
                sheenTimer -= Time.deltaTime;
            }

            // The offset falls from 1 to -1 at sheenSpeed per second, then wraps. Since
            // JustAnswered sets -1, the first frame wraps at once. With a speed of 1.5 and a
            // duration of 5, wraps fall at about 1.33, 2.67, 4.0 and 5.33 seconds, so the sheen
            // ends near 5.33 seconds.
            cardSheenOffset -= Time.deltaTime * sheenSpeed;
            if (cardSheenOffset < -1)
            {
                cardSheenOffset = 1.0f;

                // once full wave has passed then turn off
                if (sheenTimer <= 0)
                {
                    this.sheenActive = false;
                    this.cardSheen.SetActive(false);
                }
            }

            if (backgroundMat)
            {
                backgroundMat.SetTextureOffset("_MainTex", new Vector2(cardSheenOffset, 0.0f));
            }
        }
    }
}
