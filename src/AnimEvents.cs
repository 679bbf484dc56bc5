/*
 * Receives animation events and forwards each one to a manager or to AudioManager: forcing the
 * correct answer, playing the round-change and cheer sounds, or setting a text.
 */
using UnityEngine;

public class AnimEvents : MonoBehaviour 
{

	//---------------------------------------
	public void AnimEvent_GiveYouThat ()
	{
		QuestionManager.Instance.ForceCorrectAnswerGiven();
	}

	//---------------------------------------
	public void AnimEvent_PlaySwish()
	{
		AudioManager.Play("RoundChange");
	}

	//---------------------------------------
	public void AnimEvent_PlayCheer()
	{
		AudioManager.Play("Cheer");
	}

	//---------------------------------------
	public void AnimEvent_RevealGiveYouThat()
	{
		GameManager.Instance.SetChuckTextB();
	}
}
