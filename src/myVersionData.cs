/*
 * Serializable version and configuration data; its ValidateData check treats -1 and empty strings
 * as missing values.
 */
using UnityEngine;

//------------------------------------------
// Data on the current version
//------------------------------------------
[System.Serializable]
public class myVersionData
{
	public int analyticsMask;
	public int bundleVersion = -1; //Get the bundle version-- force update if different
	public int introTextVersion = -1;
	public int rateUsCount = 5;
	public int rateUsCountTotal = 20;
	public string introTextTitle = string.Empty;
	public string introTextBody = string.Empty;
	public string rateUsURL_iOS = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=YOUR_APP_STORE_ID";
	public string rateUsURL_android = "market://details?id=YOUR_ANDROID_PACKAGE_NAME";
	public string homeURL = "http://www.studio.example";


	//---------------------------------------
	public bool ValidateData()
	{
		// Fields left at their defaults fail, because bundleVersion and introTextVersion start at
		// -1 and the intro texts start empty. analyticsMask starts at 0 and passes, and the URL
		// fields are not checked.
		return 
			analyticsMask != -1 &&
			bundleVersion != -1 &&
			introTextBody != string.Empty && 
			introTextTitle != string.Empty &&
			introTextVersion != -1 &&
			rateUsCount != -1 && 
			rateUsCountTotal != -1;
	}

}
