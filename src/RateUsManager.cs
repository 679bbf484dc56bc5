/*
 * Shows a rate-us panel at most once per install, and only after enough questions have been
 * answered. The panel must clear two thresholds from versionData: a count since the first call
 * that asks to show it, and a lifetime total. Once it is shown, a PlayerPrefs key is saved so that
 * later runs never ask again.
 */
using UnityEngine;

public class RateUsManager : Singleton<RateUsManager>
{
    public GameObject panel;
    bool askedForRating;
    public int beginningQuestionCount = -1;

    private void Awake()
    {
        // Only the presence of the key matters here, not its stored value.
        askedForRating = PlayerPrefs.HasKey("RatingAlreadyRequested");
        beginningQuestionCount = -1;
    }

    /// <summary>
    /// Returns true when the panel was shown or hidden, and false when showing was refused. Passing
    /// false skips every check and just hides the panel.
    /// </summary>
    public bool ShowRateUsPanel(bool _show = true)
    {

        if (_show)
        {
            // set number of questions when turned on
            if (beginningQuestionCount == -1)
            {
                // The baseline is taken on the first call that asks to show the panel, so
                // rateUsCount counts answers from that point on.
                beginningQuestionCount = Singleton<QuestionManager>.Instance.GetTotalQuestionsAnswered();
            }

            if (askedForRating)
            {
                return false;    // player has already decided
            }

            // For example, with rateUsCount 5, rateUsCountTotal 20 and a baseline of 10, a total
            // of 14 is refused (4 < 5), while a total of 22 passes both tests.
            if ((Singleton<QuestionManager>.Instance.GetTotalQuestionsAnswered() - beginningQuestionCount) < Singleton<AssetManager>.Instance.versionData.rateUsCount ||
                Singleton<QuestionManager>.Instance.GetTotalQuestionsAnswered() < Singleton<AssetManager>.Instance.versionData.rateUsCountTotal)
            {
                return false;
            }

            PlayerPrefs.SetInt("RatingAlreadyRequested", 1);
            askedForRating = true;
            AudioManager.Play("Twinkles", 1f);
        }

        if (panel != null)
        {
            panel.SetActive(_show);
        }

        return true;
    }

    public void OnRateButtonClick_NO()
    {
        ShowRateUsPanel(false);
    }

    public void OnRateButtonClick_YES()
    {
        Application.OpenURL(Singleton<AssetManager>.Instance.versionData.rateUsURL_android);
        ShowRateUsPanel(false);
    }
}
