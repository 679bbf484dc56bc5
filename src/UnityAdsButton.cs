/*
 * Ties a Button to a Unity Ads video. The button is clickable only while the placement reports
 * ready; a click logs the request to analytics and shows the ad; a finished view grants clue
 * tokens through ClueManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

[RequireComponent(typeof(Button))]
public class UnityAdsButton : MonoBehaviour
{
    	public string zoneId;

    	Button _button;

    	public bool roundCompleteAd;

    	// Use this for initialization
    	void Start () 
		{
        	_button = GetComponent<Button>();
        	if (_button)
            	_button.onClick.AddListener(() => ShowAdPlacement());
		}

    	// Update is called once per frame
    	void Update () 
		{
	
        	if (_button) {
            	// An empty zoneId is turned into null, which is the value the Advertisement API
            	// takes for its default placement.
            	if (String.IsNullOrEmpty(zoneId))
                	zoneId = null;
				// Polled every frame so the button becomes clickable as soon as an ad has loaded.
				_button.interactable = Advertisement.IsReady(zoneId);
        	}
    	}

    	void ShowAdPlacement()
    	{
			//track ad request
			Singleton<AnalyticsManager>.Instance.AM_SessionData_AdRequested();
			// Logs the player's token count at the time the ad is requested.
			Singleton<AnalyticsManager>.Instance.AM_RequestAd(Singleton<ClueManager>.Instance.GetTokenCount());


        	if (String.IsNullOrEmpty(zoneId))
            	zoneId = null;
        
			// The result arrives later in HandleShowResult, once the ad has closed.
			var options = new ShowOptions { resultCallback = HandleShowResult };

			Advertisement.Show(zoneId, options);
    	}

		void HandleShowResult(ShowResult result)
    	{
        	switch (result)
        	{
        	case ShowResult.Finished:
            	Debug.Log("Video completed. Offer a reward to the player.");
                // roundCompleteAd picks the reward: round-complete tokens, or otherwise a fixed 2
                // tokens. Skipped and failed views grant nothing.
                if (roundCompleteAd) {
					Singleton<ClueManager>.Instance.AddRoundCompleteTokens();
                }else {
					Singleton<ClueManager>.Instance.AddAdTokens(2);
                }
            	break;
        	case ShowResult.Skipped:
            	Debug.LogWarning("Video was skipped.");
            	break;
        	case ShowResult.Failed:
            	Debug.LogError("Video failed to show.");
            	break;
        	}
    	}
}
