/*
 * Runs chains of tutorial overlays, one object per TutorialID, with tutorialItems indexed by the
 * enum's integer value. ShowRoundTutorials, ShowQuestionTutorials and ShowTopicTutorial start a
 * chain unless its PlayerPrefs flag marks it as seen. NextTutorial steps through the chain and
 * sets the flag at its end. Seen flags are loaded lazily on first use, and Update shows whatever
 * tutorialID is set to whenever it differs from the last one shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : Singleton<TutorialManager>
{
		public GameObject mainObj;
		/// <summary>
		/// Hashed once so each SetTrigger call avoids a string lookup.
		/// </summary>
		int triggerPlayAnim = Animator.StringToHash ("Appear");
		public bool shownRoundTutorials = false;
		public bool shownQuestionTutorials = false;
		public bool shownTopicSelectTutorials = false;
		public bool tutorialActive = false;
		public Animator anim;

		bool initViewedSetup = false;

		/// <summary>
		/// Element 0 corresponds to None, so the list order must match the enum order.
		/// </summary>
		public List<GameObject> tutorialItems = new List<GameObject> ();

		//UI
		public enum TutorialID
		{
				/// <summary>
				/// The integer values double as tutorialItems indexes; reordering or inserting
				/// members shifts which object each ID shows.
				/// </summary>
				None,
				TapStar,
				TapRound,
				SwipeRound,
				TapClue,
				TapClueTokens,
				SwipeMove,
				Guess,
				TapHelp,
				TapTopic
		}




		TutorialID previoustutorialID = TutorialID.None;
		public TutorialID tutorialID = TutorialID.None;

		public bool testTutorial = false;

		public void ReplayTutorial ()
		{
				// Resets both the stored and in-memory flags. initViewedSetup stays true, so the
				// flags are not read back from PlayerPrefs afterwards.
				PlayerPrefs.SetInt ("shownRoundTutorials", 0);
				shownRoundTutorials = false;

				PlayerPrefs.SetInt ("shownQuestionTutorials", 0);
				shownQuestionTutorials = false;

				PlayerPrefs.SetInt ("shownTopicSelectTutorials", 0);
				shownTopicSelectTutorials = false;
		}

		public void ShowTutorial (TutorialID _tutorialID)
		{
				//hide last tutorial
				if ((previoustutorialID != TutorialID.None) && ((int)previoustutorialID < tutorialItems.Count) && (tutorialItems [(int)previoustutorialID]) != null) {
						// The previous item is hidden first, so at most one tutorial item is
						// active at a time.
						tutorialItems [(int)previoustutorialID].SetActive (false);
				}
				//show new tutorial
				if ((int)_tutorialID < tutorialItems.Count) {
						if ((tutorialItems [(int)_tutorialID]) != null) {
							tutorialItems [(int)_tutorialID].SetActive (true);
						}
						// Making both equal stops Update from showing the same tutorial again next
						// frame.
						previoustutorialID = tutorialID = _tutorialID;
				}
				
				//anim on/off
				if (tutorialID == TutorialID.None) {
					if (mainObj != null) {
						mainObj.SetActive (false);
					}
						tutorialActive = false;
				} else {
						if (mainObj != null) { mainObj.SetActive (true); }
						tutorialActive = true;
						AudioManager.Play("RoundChange");
						// The Appear trigger fires on every step to a tutorial other than None,
						// replaying the animation each time.
						anim.SetTrigger (triggerPlayAnim);
						
						}
		}

		void InitViewed ()
		{
				initViewedSetup = true;
				//read current shown options
				shownRoundTutorials = false;
				shownQuestionTutorials = false;
				shownTopicSelectTutorials = false;
						
				if (PlayerPrefs.HasKey ("shownRoundTutorials")) {
						shownRoundTutorials = (PlayerPrefs.GetInt ("shownRoundTutorials") == 1);
				}
	
				if (PlayerPrefs.HasKey ("shownQuestionTutorials")) {
						shownQuestionTutorials = (PlayerPrefs.GetInt ("shownQuestionTutorials") == 1);
				}
			
				if (PlayerPrefs.HasKey ("shownTopicSelectTutorials")) {
						shownTopicSelectTutorials = (PlayerPrefs.GetInt ("shownTopicSelectTutorials") == 1);
				}

				if (Singleton<SaveManager>.Instance.foundCloudStorage) {
						// When cloud storage is found, the round and question tutorials are
						// treated as seen; the topic tutorial keeps its stored flag.
						shownRoundTutorials = shownQuestionTutorials = true;
				}
		}

		public void ShowTopicTutorial ()
		{
		if (!initViewedSetup) {
						InitViewed ();
				}
				
		if (!shownTopicSelectTutorials) {
						ShowTutorial (TutorialID.TapTopic);
				}
		}

		/// <summary>
		/// Returns whether the round chain was started, so callers such as TopicManager can hold
		/// back other tutorials.
		/// </summary>
		public bool ShowRoundTutorials ()
		{
				if (!initViewedSetup) {
						InitViewed ();
				}
				
				if (!shownRoundTutorials) {
						ShowTutorial (TutorialID.TapStar);
						return true;
				}

				return false;
		}
	
		public void ShowQuestionTutorials ()
		{
				if (!initViewedSetup) {
						InitViewed ();
				}

				if (!shownQuestionTutorials) {
						ShowTutorial (TutorialID.SwipeMove);
				}
		}

		//-----------------------------------
		public void NextTutorial ()
		{
				// Round chain: TapStar, TapRound, SwipeRound, then TapTopic. Question chain:
				// SwipeMove, Guess, TapClue, TapClueTokens, TapHelp, then None. Any other current
				// ID, such as None, does nothing.
				switch (tutorialID) {
				case TutorialID.TapStar:
						ShowTutorial (TutorialID.TapRound);
						break;
						
				case TutorialID.TapRound:
						ShowTutorial (TutorialID.SwipeRound);
						break;

				case TutorialID.SwipeRound:
						ShowTutorial (TutorialID.TapTopic);
						// The round chain is marked seen on entering TapTopic; the topic flag is
						// set only when TapTopic itself is dismissed.
						PlayerPrefs.SetInt ("shownRoundTutorials", 1);
						shownRoundTutorials = true;
						break;
						
				case TutorialID.SwipeMove:
						ShowTutorial (TutorialID.Guess);
						break;
						
				case TutorialID.Guess:
						ShowTutorial (TutorialID.TapClue);
						break;
						
				case TutorialID.TapClue:
						ShowTutorial (TutorialID.TapClueTokens);
						break;
						
				case TutorialID.TapClueTokens:
						ShowTutorial (TutorialID.TapHelp);
						break;
						
				case TutorialID.TapHelp:
						ShowTutorial (TutorialID.None);
						PlayerPrefs.SetInt ("shownQuestionTutorials", 1);
						shownQuestionTutorials = true;
						break;

				case TutorialID.TapTopic:
						ShowTutorial (TutorialID.None);
						PlayerPrefs.SetInt ("shownTopicSelectTutorials", 1);
						shownTopicSelectTutorials = true;
						break;
						
				}
		}

		void Update ()
		{
				// Lets other code or the inspector assign tutorialID directly and have it shown on
				// the next frame.
				if (previoustutorialID != tutorialID) {
						ShowTutorial (tutorialID);
				}
		}

}
