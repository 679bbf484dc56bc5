/*
 * Loads the topic list from a CSV text asset, preferring the asset bundle and falling back to
 * Resources, and restores the last chosen topic index from PlayerPrefs. Opening the select panel
 * records the current index and refreshes titles and completion text. SelectTopic reloads round
 * data through RoundManager only when the index has changed, then hides the panel and saves the
 * index. A newly added topic, taken to be the last row, can be highlighted, and the topic tutorial
 * is queued to run when the panel closes.
 */
using DarkTonic.MasterAudio;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class TopicManager : Singleton<TopicManager>
{
	public GameObject selectTopicPanel;
	public Text topicTitle;
	public Text completeText;
	public Text newText;

	/// <summary>
	/// Filled in Awake before the saved index is clamped. Every accessor indexes it with
	/// topicIndex, so it must hold at least one row.
	/// </summary>
	List<TopicData> topicList = new List<TopicData> ();
	public List<Text> topicCompleteText = new List<Text> ();
	public List<Text> topicTitleText = new List<Text> ();


	public int topicIndex;
	public int originalTopicIndex;

	public bool showTopicTutorialOnExit = false;

	void Awake(){
		bool loadedCards = false;
		// If bundle loading is unavailable or yields no rows, the Resources copy is loaded
		// instead.
		if (Singleton<AssetManager>.Instance.allowBundleLoad && (Singleton<AssetManager>.Instance.cardBundle != null)) {
					loadedCards = LoadTopicDatabase_Bundle ();
			}
				if (!loadedCards) {
						LoadTopicDatabase_Resources ();
				}
		// A saved index past the end of a topic list that has shrunk is clamped to its last topic.
		if (PlayerPrefs.HasKey ("TopicIndex")) {
			// Example: a saved index of 7 with only five topics loaded becomes 4.
			topicIndex = Mathf.Clamp (PlayerPrefs.GetInt ("TopicIndex"), 0, topicList.Count - 1);
		}

		if (Singleton<AssetManager>.Instance.highlightNewTopic) {
			HighlightNewTopic();
			// The flag is cleared once used, so the highlight applies only to this Awake.
			Singleton<AssetManager>.Instance.highlightNewTopic = false;
		} else {
			if (newText != null){
				newText.gameObject.SetActive(false);
				MasterAudio.StopAllOfSound("Twinkles");
			}
		}
	}
	public void HighlightNewTopic(){
		// Selects the last row and sets the flags that make the topic tutorial run when the select
		// panel is next hidden.
		topicIndex = topicList.Count - 1;
		Singleton<HintManager>.Instance.showTopicSelectOnClose = true;
		showTopicTutorialOnExit = true;
		if (newText != null){
			newText.gameObject.SetActive(true);
		}
	}

	public bool LoadTopicDatabase_Bundle ()
		{				
	
				if (Singleton<AssetManager>.Instance.cardBundle == null) {
						return false;//didnt load		
				} else {

						//----------------------------
						TextAsset topicData = Singleton<AssetManager>.Instance.cardBundle.LoadAsset ("TopicsV3") as TextAsset;						
						// Returning false lets Awake fall back to Resources.
						if (topicData == null) {
								return false;
						}
						//---------------------


						string[] lines = topicData.text.Split (new string[]{"\r\n", "\r", "\n"}, StringSplitOptions.RemoveEmptyEntries);
			
						// Row 0 is a header and is skipped. Only rows with exactly two
						// comma-separated fields, id then title, are kept, so a title containing a
						// comma drops its row.
						for (int i = 1; i < lines.Length; i++) {
								string[] fields = lines [i].Split (new char[] { ',' });
				
								if (fields.Length == 2) {
										TopicData td = new TopicData ();
										td.id = fields [0];
										td.title = fields [1];
					
										topicList.Add (td);
			
								}
						}
			

						// A header-only asset or one with only malformed rows counts as a failure,
						// so Resources are tried.
						if (topicList.Count <= 0){
							return false;//something went horribly wrong!
						}
				}
		
				return true;
		}

	public void LoadTopicDatabase_Resources ()
		{

				TextAsset topicData = Resources.Load ("TopicsV3") as TextAsset;
		
				// Uses the same parsing rules as the bundle loader.
				string[] lines = topicData.text.Split (new string[]{"\r\n", "\r", "\n"}, StringSplitOptions.RemoveEmptyEntries);
		
				for (int i = 1; i < lines.Length; i++) {
						string[] fields = lines [i].Split (new char[] { ',' });
			
						if (fields.Length == 2) {
								TopicData td = new TopicData ();
								td.id = fields [0];
								td.title = fields [1];
				
								topicList.Add (td);
				
						}
				}
		
	
		}

	public void ShowSelectTopicPanel (bool _show = true)
	{
		if (selectTopicPanel != null) {
			selectTopicPanel.SetActive (_show);
		}
		// Recording the index when the panel opens lets SelectTopic tell whether the choice
		// changed.
		originalTopicIndex = topicIndex;
		UpdateTopicTitle ();

		// Completion text is requested for each loaded topic; topics without a matching Text are
		// skipped inside UpdateTopicCompleteness.
		for (int i = 0; i < topicList.Count; i++) {
			UpdateTopicCompleteness (i);
		}
		if (_show) {
			if (Singleton<AssetManager>.Instance.displayTopicSelect){
				AudioManager.Play("Twinkles");
				AudioManager.Play("Ditty_NameGame3");
				// Clearing the flag makes these sounds play only the first time the panel opens.
				Singleton<AssetManager>.Instance.displayTopicSelect = false;
			}
		}
	}

	public void HideSelectTopicPanel ()
		{
				ShowSelectTopicPanel (false);
				//select topic hint
				if (!Singleton<TutorialManager>.Instance.ShowRoundTutorials ()) {
						if (showTopicTutorialOnExit) {
								showTopicTutorialOnExit = false;
								Singleton<TutorialManager>.Instance.ShowTopicTutorial ();
						}
				}
				if (newText != null){
					newText.gameObject.SetActive(false);
					MasterAudio.StopAllOfSound("Twinkles");
				}
		}

	public void NextTopic ()
	{
	}
	
	public void PreviousTopic ()
	{
	}

	void UpdateTopicTitle ()
	{
		if (topicTitle != null) {
			topicTitle.text = topicList [topicIndex].title;
		}
		for (int i = 0; i < topicTitleText.Count; i++) {
			// Labels are filled by position; labels beyond the number of topics keep their
			// existing text.
			if ((topicList.Count > i) && (topicTitleText [i] != null)) {
				topicTitleText [i].text = topicList [i].title;
			}
		}
	}

	void UpdateTopicCompleteness (int _topicIndex)
	{
		if ((topicCompleteText.Count > _topicIndex) && (topicCompleteText [_topicIndex] != null)) {
			string finishText = Singleton<RoundManager>.Instance.GetRoundCompletenessString (topicList [_topicIndex].id);
						
			topicCompleteText [_topicIndex].text = finishText;
		}
	}

	public string GetCurrentTopicID ()
	{
		return topicList [topicIndex].id;
	}
	public string GetCurrentTopicTitle ()
	{
		return topicList [topicIndex].title;
	}

	public void SelectTopic ()
	{
		// Reloading only on a change avoids resetting round progress when the same topic is picked
		// again.
		if (topicIndex != originalTopicIndex) {
			Singleton<RoundManager>.Instance.LoadRoundDatabase (topicList [topicIndex].id);
			Singleton<RoundManager>.Instance.HandleTopicChange ();
			Singleton<RoundManager>.Instance.RefreshRoundScreen();
		}
		HideSelectTopicPanel ();
		AudioManager.Play ("Close");

		// Saved on every selection, changed or not; Awake restores it clamped to the list.
		PlayerPrefs.SetInt ("TopicIndex", topicIndex);
	}

	/// <summary>
	/// Fixed-index entry points for buttons, one per topic slot.
	/// </summary>
	public void SelectTopic0 ()
	{
		topicIndex = 0;
		SelectTopic ();
	}
	public void SelectTopic1 ()
	{
		topicIndex = 1;
		SelectTopic ();
	}
		
	public void SelectTopic2 ()
	{
		topicIndex = 2;
		SelectTopic ();
	}
}

/// <summary>
/// One CSV row: the id is passed to RoundManager and the title is displayed.
/// </summary>
public class TopicData
{
	public string id;
	public string title;
}
