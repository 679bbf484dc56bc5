/*
 * Shows the round-complete HUD, or the final-round HUD for the last round, plays its sounds and
 * sets the first ringmaster sprite. For topic index 0 it also unlocks the round's achievement.
 * While the HUD is active, Update counts time, and after allowSkipTime it records taps in
 * skipPressed and switches to the second ringmaster frame. The two exit methods hide the HUD and
 * stop the ditty; only ExitRoundComplete also shows an ad.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class RoundCompleteManager : Singleton<RoundCompleteManager>
{
    public GameObject roundCompleteHUD = null;
    public GameObject finalRoundCompleteHUD = null;

    public Image ringmasterImage;
    public List<Sprite> ringmasterFrames = new List<Sprite>();

    private int triggerPlayAnim = Animator.StringToHash("PlayAnimStay");
    public Animator textAnimator;

    private GameObject activeRoundComplete;
    private int roundCompleteIndex = -1;

    public bool skipPressed = false;
    public float allowSkipTime = 1;
    public float exitTime = 3;
    private float timer = 0;
    public bool isActive;       // guard to stop multi calling of Exit

    public Text watchForCoinsText;
  
    public void ShowRoundComplete(int _roundCompleteIndex = -1)
    {
        // With RoundCount 10, index 9 selects the final-round HUD and any other index selects the
        // normal one.
        bool finalRound = (_roundCompleteIndex == Singleton<RoundManager>.Instance.RoundCount() - 1);                         // round is complete

        activeRoundComplete = null;

        if (finalRound)
        {
            if (finalRoundCompleteHUD != null)
            {
                activeRoundComplete = finalRoundCompleteHUD;
            }
        }
        else
        {
            if (roundCompleteHUD != null)
            {
                activeRoundComplete = roundCompleteHUD;
            }
        }

        activeRoundComplete.SetActive(true);
        skipPressed = false;
        isActive = true;
        timer = 0.0f;

        if (ringmasterImage){
            // ringmasterFrames needs at least two entries: frame 0 here and frame 1 after
            // allowSkipTime.
            ringmasterImage.sprite = ringmasterFrames[0];
        }

        if (textAnimator){
            textAnimator.SetTrigger(triggerPlayAnim);
        }

        AudioManager.Play("Twinkles", 1f);
        AudioManager.Play("Ditty_NameGame3");
        this.roundCompleteIndex = _roundCompleteIndex;

        if (Singleton<TopicManager>.Instance.topicIndex == 0)
        {
            Singleton<AchievementManager>.Instance.UnlockRound(roundCompleteIndex);
        }

        if (watchForCoinsText != null)
        {
            // The coin prompt reflects whether an ad was ready when the HUD opened; it is not
            // refreshed later.
            watchForCoinsText.enabled = Singleton<AdManager>.Instance.AdReady();
        }
    }

    private void Update()
    {
        if (isActive)
        {
            timer += Time.deltaTime;
            if (timer > allowSkipTime)
            {
                // Taps before allowSkipTime are ignored, and once a tap is seen the flag stays
                // true.
                skipPressed |= Input.GetMouseButtonDown(0);

                if (ringmasterImage){
                    ringmasterImage.sprite = ringmasterFrames[1];
                }
            }
        }
    }

    public void ExitRoundComplete()
    {
        // Clearing activeRoundComplete makes repeated exit calls do nothing, so the ad is
        // requested once per showing.
        if(activeRoundComplete != null)
        {
            isActive = false;
            activeRoundComplete.SetActive(false);
            activeRoundComplete = null;
            DarkTonic.MasterAudio.MasterAudio.StopAllOfSound("Ditty_NameGame3");
            Singleton<AdManager>.Instance.ShowAdPlacement(AdManager.AdSource.GetTokens_Round);
        }
    }

    public void ExitRoundCompleteNoAd()
    {
        if (activeRoundComplete != null)
        {
            isActive = false;
            activeRoundComplete.SetActive(false);
            activeRoundComplete = null;
            DarkTonic.MasterAudio.MasterAudio.StopAllOfSound("Ditty_NameGame3");
        }
    }

}
