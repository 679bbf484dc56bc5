/*
 * Shows a Unity Ads placement and grants tokens through ClueManager when the video finishes.
 * ShowAdPlacement stores the requesting source in lastRequestSource, and HandleShowResult reads it
 * back when the ad ends. A second request made before the first result arrives therefore
 * overwrites the source used for the reward.
 */
using UnityEngine;
using UnityEngine.Advertisements; // unity ads


public class AdManager : Singleton<AdManager>
{

	public enum AdSource
	{
		Unknown,
		GetTokens,
		GetTokens_Round
	}
	
	public string zoneId; //Default is `null`, which will use the placement set as default in the build settings.



	private AdSource lastRequestSource;

	//---------------------------------------
	public bool AdReady()
	{
		return (Advertisement.IsReady(zoneId));
	}

	//---------------------------------------
	void Update ()
	{
		// Turns an empty zoneId into null every frame so the default placement is used.
		if(string.IsNullOrEmpty(zoneId))
		{
			zoneId = null;
		}
	}

	//------------------------
	public void ShowAdPlacement(AdSource _source)
	{
		// When no ad is ready, the call returns before the analytics counters or the remembered
		// source are touched.
		if(Advertisement.IsReady(zoneId) == false)
		{
			return;
		}

		lastRequestSource = _source;

		AnalyticsManager.Instance.AM_SessionData_AdRequested();
		AnalyticsManager.Instance.AM_RequestAd(ClueManager.Instance.GetTokenCount());

		if(string.IsNullOrEmpty(zoneId))
		{
			zoneId = null;
		}

		var options = new ShowOptions {resultCallback = HandleShowResult};
		Advertisement.Show(zoneId, options);
	}

	//---------------------------------------
	void HandleShowResult(ShowResult result)
	{
		switch (result)
		{
		case ShowResult.Finished:
			Debug.Log("Video completed. Offer a reward to the player.");
			switch (lastRequestSource)
			{
			case AdSource.GetTokens:
				ClueManager.Instance.AddAdTokens(2);
				break;
			case AdSource.GetTokens_Round:
				ClueManager.Instance.AddRoundCompleteTokens();
				break;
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
