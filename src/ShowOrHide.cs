/*
 * Switches two groups of objects each time this component is enabled, using a condition chosen in
 * the inspector. The show group is active when the condition holds and the hide group when it does
 * not. The condition is ad readiness, social sign-in, or a fixed value for each platform case.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShowOrHide : MonoBehaviour
{
	public enum ShowHideType
	{
		AdAvailable,
		IOS,
		Android,
		SocialLoggedIn
	}

	public ShowHideType			showHideType;
	public List<GameObject>		itemsToHide;
	public List<GameObject>		itemsToShow;
	public bool 				disableAllOnDisable = true;

	void OnEnable()
	{
		UpdateShowHideStatus();
	}

	/// <summary>
	/// With disableAllOnDisable set, both groups are deactivated regardless of the condition.
	/// </summary>
	void OnDisable ()
	{
		if (disableAllOnDisable)
		{
			for (int cnt = 0; cnt < itemsToHide.Count; cnt++)
			{
				itemsToHide[cnt].SetActive(false);
			}

			for (int cnt = 0; cnt < itemsToShow.Count; cnt++)
			{
				itemsToShow[cnt].SetActive(false);
			}
		}
	}

	private void UpdateShowHideStatus()
	{
		bool 		show = true;

		switch (showHideType)
		{
		   	case ShowHideType.AdAvailable:
				show = AdManager.Instance.AdReady();
				break;

		   	case ShowHideType.IOS:
				// Fixed values: the IOS case always hides and the Android case always shows.
				show = false;
				break;

		   	case ShowHideType.Android:
				show = true;
				break;
				
			case ShowHideType.SocialLoggedIn:
				show = AchievementManager.Instance.SocialSignedIn();
				break;
		}

		for (int cnt = 0; cnt < itemsToHide.Count; cnt++)
		{
			itemsToHide[cnt].SetActive(!show);
		}

		for (int cnt = 0; cnt < itemsToShow.Count; cnt++)
		{
			itemsToShow[cnt].SetActive(show);
		}
	}
}
