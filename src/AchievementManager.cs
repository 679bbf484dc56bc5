/*
 * Maps the game's own achievement names to platform achievement IDs and reports unlocks through
 * the CloudOnce Cloud API. Awake fills the name table and the ordered round list once.
 * UnlockAchievement then looks a name up, checks the Cloud sign-in, and sends that entry's
 * androidID with a callback that only logs the result. UnlockRound turns a zero-based round index
 * into a name through the round list. ShowAchievements opens the platform UI only when the Social
 * local user is authenticated.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms.GameCenter;

//uses social ins this class for achievements

using Trollpants.CloudOnce;

/// <summary>
/// Holds one achievement's two platform IDs; the constructor defaults leave both empty when a
/// caller passes none.
/// </summary>
[System.Serializable]
public class MyAchievement
{
	public string androidID; //used for the social platform-- key
	public string iosID;

	public MyAchievement( string _androidID = "", string _iosID = "")
	{
		androidID = _androidID;
		iosID = _iosID;
	}
}

public class AchievementManager : Singleton< AchievementManager >
{
	//own ID related to social ID
	Dictionary<string, MyAchievement> achievementDictionary = new Dictionary<string, MyAchievement>();

	/// <summary>
	/// Round names in round order, so a name's position here is the index UnlockRound receives;
	/// AskedForHelp is kept out of it and can only be unlocked by name.
	/// </summary>
	List<string> roundAchievementList = new List<string>();

	// Use this for initialization
	void Awake ()
	{
		GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
		
		// The table must be filled here before any unlock call, since a name missing from it is
		// dropped without error.
		SetupAchievements();
	}

	protected void AddAchievement( string id, string androidID = "", string iosID = "")
	{
		// Dictionary.Add throws on a repeated id, so each name can be registered only once and
		// SetupAchievements must run a single time.
		achievementDictionary.Add(id, new MyAchievement(androidID,iosID) );
	}
	
	//------------------------------------------
	//
	public bool SocialSignedIn()
	{
		return Cloud.IsSignedIn;
	}
	
	//------------------------------------------
	public void UnlockAchievement( string achievementID )
	{
		Debug.Log(">>>>>>>>>>>>>Unlock Achievement" + achievementID);
		// An unknown name or a signed-out user ends the call with nothing sent and nothing kept
		// for a later retry.
		if(achievementDictionary.ContainsKey(achievementID))
		{
			Debug.Log(">>>>>>>>>>>>>Unlock Achievement : dictionary OK" + achievementID);
			if(SocialSignedIn())
			{
				Debug.Log(">>>>>>>>>>>>>Unlock Achievement : social OK" + achievementID);
				// The androidID field of the entry is the ID handed to Cloud here.
				string socialID = achievementDictionary[achievementID].androidID;
				Cloud.Achievements.UnlockAchievement( socialID , OnAchievementUnlock);
			}
		}
	}

	//------------------------------------------
	void OnAchievementUnlock( CloudRequestResult<bool> result)
	{
		Debug.Log(">>>>>>>>>>OnAchievementUnlock " + result.ToString());
	}
	
	//------------------------------------------
	public void ShowAchievements()
	{
		if( Social.localUser.authenticated )
		{
			Social.ShowAchievementsUI();
		}
	}

	//------------------------------------------
	void SetupAchievements()
	{
		AddAchievement( "Round1Complete" ,"CgkI6M23le0JEAIQAQ", "70309270");
		AddAchievement( "Round2Complete","CgkI6M23le0JEAIQAg", "70309271");
		AddAchievement( "Round3Complete","CgkI6M23le0JEAIQAw", "70309272");
		AddAchievement( "Round4Complete","CgkI6M23le0JEAIQBA", "70309273");
		AddAchievement( "Round5Complete","CgkI6M23le0JEAIQBQ", "70309274");
		AddAchievement( "Round6Complete","CgkI6M23le0JEAIQBg", "70309275");
		AddAchievement( "Round7Complete","CgkI6M23le0JEAIQBw", "70309276");
		AddAchievement( "Round8Complete","CgkI6M23le0JEAIQCA", "70309277");
		AddAchievement( "Round9Complete","CgkI6M23le0JEAIQCQ", "70309278");
		AddAchievement( "Round10Complete","CgkI6M23le0JEAIQCg", "70309279");
		AddAchievement( "Round11Complete","CgkI6M23le0JEAIQCw", "70309280");
		AddAchievement( "Round12Complete","CgkI6M23le0JEAIQDA", "70309281");
		AddAchievement( "Round13Complete","CgkI6M23le0JEAIQDQ", "70309282");
		AddAchievement( "Round14Complete","CgkI6M23le0JEAIQDg", "70309283");
		AddAchievement( "Round15Complete","CgkI6M23le0JEAIQDw", "70309284");
		AddAchievement( "Round16Complete","CgkI6M23le0JEAIQEg", "70309285");
		AddAchievement( "Round17Complete","CgkI6M23le0JEAIQEw", "70309286");
		AddAchievement( "AskedForHelp" ,"CgkI6M23le0JEAIQEA" , "70309287");
		
		roundAchievementList.Add("Round1Complete");
		roundAchievementList.Add("Round2Complete");
		roundAchievementList.Add("Round3Complete");
		roundAchievementList.Add("Round4Complete");
		roundAchievementList.Add("Round5Complete");
		roundAchievementList.Add("Round6Complete");
		roundAchievementList.Add("Round7Complete");
		roundAchievementList.Add("Round8Complete");
		roundAchievementList.Add("Round9Complete");
		roundAchievementList.Add("Round10Complete");
		roundAchievementList.Add("Round11Complete");
		roundAchievementList.Add("Round12Complete");
		roundAchievementList.Add("Round13Complete");
		roundAchievementList.Add("Round14Complete");
		roundAchievementList.Add("Round15Complete");
		roundAchievementList.Add("Round16Complete");
		roundAchievementList.Add("Round17Complete");
	}

	//---------------------------
	public void UnlockRound( int roundIndex )
	{
		// The index is zero-based: UnlockRound(0) unlocks Round1Complete and UnlockRound(16)
		// unlocks Round17Complete, while 17 or higher is ignored.
		if( roundIndex < roundAchievementList.Count )
		{
			Debug.Log("ACHIEVEMENT UNLOCK " + roundIndex + " " + roundAchievementList[roundIndex]);
			UnlockAchievement(roundAchievementList[roundIndex]);
		}
	}
}
