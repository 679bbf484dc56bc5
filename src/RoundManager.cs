/*
 * Loads the current topic's rounds from a line-based text asset and fills the round cards under a
 * container with one round's questions, placed in a seed-shuffled order. It moves between rounds
 * on horizontal swipes, or advances when a round is fully answered. Start runs a fixed order:
 * cipher tables, database load, card discovery, choosing the first round with an unanswered
 * question, screen setup, then the readiness flag. roundCompleteness keeps question keys for every
 * topic in the file, while roundList holds only the chosen topic. Completion is judged by asking
 * QuestionManager about each question key.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RoundManager : Singleton<RoundManager> {

	public GameObject		roundCardContainer;

	public List<RoundData>	roundList = new List<RoundData>();
	/// <summary>
	/// Maps every topic ID seen in the database to all its question keys across rounds. Both
	/// loaders fill it, and GetRoundCompletenessString reads it.
	/// </summary>
	public Dictionary<string,List<string>> roundCompleteness = new Dictionary<string, List<string>>();
	public List<RoundCard>	roundCards = new List<RoundCard>();

	public Text topicTitle;
	public Text roundTitle;

	/// <summary>
	/// Index into roundList; NextRound wraps it into 0..Count-1.
	/// </summary>
	private int	currentRoundIndex;
	/// <summary>
	/// Set by CheckRoundCompleted and consumed on the next Update in round mode. This lets the
	/// completion popup name the finished round even though currentRoundIndex has already advanced.
	/// </summary>
	private bool playRoundCompleteSequence;
	private int roundCompleteSequenceIndex = -1;

	/// <summary>
	/// Screen position of the last press. It is also recorded outside round mode, so a release soon
	/// after a mode change measures from the real press.
	/// </summary>
	private Vector3 vDownPos = Vector3.zero;
	/// <summary>
	/// While true, RoundLocked returns false and no card is shown locked.
	/// </summary>
	public bool forceUnlockedRounds = true;

	public Dictionary<char, char>	encodeChar = new Dictionary<char, char>();
	public Dictionary<char, char>	decodeChar = new Dictionary<char, char>();

	void Start () {
		SetUpEncodeDecode();
		LoadRoundDatabase(TopicManager.Instance.GetCurrentTopicID());
		InitRoundCards();
		// Must follow LoadRoundDatabase, since it scans roundList.
		currentRoundIndex = LastUnlockedRound();	// set from database restore
		SetupRoundScreen();
		CheckForInitialHintDisplay();
		ManagerManager.Instance.roundManagerReady = true;

	}

	/// <summary>
	/// Uses the asset bundle when bundle loading is allowed and a bundle exists. It falls back to
	/// Resources when either is missing or the bundle yields no round for this topic.
	/// </summary>
	public void LoadRoundDatabase(string topicID) {
		bool loaded = false;
		if (AssetManager.Instance.allowBundleLoad) {
			if (AssetManager.Instance.cardBundle != null) {
				loaded = LoadRoundDatabase_Bundle (topicID);
			}
		}
		if (!loaded) {
			LoadRoundDatabase_Resources (topicID);
		}
	}

	void Update() {
		if (GameManager.Instance.gameMode==GameManager.GameMode.Round && !PromptBoxManager.Instance.promptBoxActive && ! SettingsManager.Instance.settingsBoxActive) {

			if (playRoundCompleteSequence) {
				playRoundCompleteSequence = false;
				RoundCompleteManager.Instance.ShowRoundComplete(roundCompleteSequenceIndex);
			}

			if (Input.GetMouseButtonDown (0)) {
				vDownPos = Input.mousePosition;
			}
			else if (Input.GetMouseButtonUp (0)) {
				// The delta is normalised to screen fractions, so a swipe must move over 40% of
				// the width and under 20% of the height. Example: on a 1000px-wide screen a 500px
				// drag right gives x=0.5 and NextRound(-1) goes back; a leftward drag goes
				// forward.
				Vector3 vDelta = Input.mousePosition - vDownPos;
				vDelta.x/=Screen.width;
				vDelta.y/=Screen.height;
				if (Mathf.Abs (vDelta.y) < .2f && Mathf.Abs (vDelta.x) > .4f) {
					NextRound (vDelta.x > 0 ? -1 : 1);
				}
			}
		} else {
			if (Input.GetMouseButtonDown (0)) {
				vDownPos = Input.mousePosition;
			}
		}
	}



	/// <summary>
	/// Shows the intro hint when version data has a body; otherwise it opens topic selection
	/// directly.
	/// </summary>
	private void CheckForInitialHintDisplay () {
		if (!string.IsNullOrEmpty (AssetManager.Instance.versionData.introTextBody)) {
			HintManager.Instance.ShowHint (
				AssetManager.Instance.versionData.introTextBody,
				AssetManager.Instance.versionData.introTextTitle,
				true
			);
		}
		else {
			TopicManager.Instance.ShowSelectTopicPanel (true);
		}
	}

	/// <summary>
	/// Only the first card whose questionID matches is notified; if none matches, nothing happens.
	/// </summary>
	public void SetQuestionAnswered (string _keyID) {
		for (int i=0; i<roundCards.Count; i++) {
			if (roundCards [i].questionID == _keyID) {
				roundCards [i].JustAnswered ();
				break;
			}
		}
	}

	/// <summary>
	/// When every question of the current round is answered, it queues the completion sequence and
	/// advances one round, wrapping to 0 after the last.
	/// </summary>
	public void CheckRoundCompleted () {
		if (RoundComplete(currentRoundIndex)) {
			roundCompleteSequenceIndex = currentRoundIndex;
			playRoundCompleteSequence = true;
			NextRound(1);
		}
	}

	/// <summary>
	/// Returns false without touching roundList when the bundle or asset is missing. Otherwise it
	/// reports whether any round matched topicID.
	/// </summary>
	public bool LoadRoundDatabase_Bundle (string topicID) {
		if (AssetManager.Instance.cardBundle == null) {
			return false;
		}
		
		TextAsset txtRoundDB = AssetManager.Instance.cardBundle.LoadAsset ("CelebRoundsV3") as TextAsset;
		if (txtRoundDB == null) {
			return false;
		}

		roundList.Clear();
		string[] delim = {"\r\n", "\r", "\n"};
		string[] lines = txtRoundDB.text.Split (delim,System.StringSplitOptions.RemoveEmptyEntries);

		// Existing lists are emptied but their keys stay; without this, a reload would append
		// duplicate question keys.
		foreach(KeyValuePair<string,List<string>> pair in roundCompleteness) {
			roundCompleteness[pair.Key].Clear();
		}

		// Starts at 1, so the first line is skipped as a header, and lines that DecodeRoundData
		// rejects are dropped.
		for(int i=1; i<lines.Length;i++) {
			RoundData r = new RoundData();
			
			if (r.DecodeRoundData(lines[i])) {
				if (!roundCompleteness.ContainsKey(r.topicID)) {
					roundCompleteness.Add (r.topicID, new List<string>());
				}
				for (int q=0; q<r.questionList.Count; q++) {
					roundCompleteness[r.topicID].Add(r.questionList[q]);
				}
				// Round List will trim down from the "All" list to just the current topic
				if (r.topicID == topicID) {
					roundList.Add(r);
				}
			}
		}
		return roundList.Count>0;
	}


	/// <summary>
	/// Same parsing as the bundle path, reading from Resources and returning nothing.
	/// </summary>
	public void LoadRoundDatabase_Resources(string topicID) {

		TextAsset txtRoundDB = Resources.Load("CelebRoundsV3") as TextAsset;
		
		string[] delim = {"\r\n", "\r", "\n"};
		string[] lines = txtRoundDB.text.Split (delim,System.StringSplitOptions.RemoveEmptyEntries);
		roundList.Clear();

		foreach(KeyValuePair<string,List<string>> pair in roundCompleteness) {
			roundCompleteness[pair.Key].Clear();
		}

		for(int i=1; i<lines.Length;i++ ) {
			RoundData r = new RoundData();
			
			if (r.DecodeRoundData(lines[i])) {
				if (!roundCompleteness.ContainsKey(r.topicID)) {
					roundCompleteness.Add (r.topicID, new List<string>());
				}
				for (int q=0; q<r.questionList.Count; q++) {
					roundCompleteness[r.topicID].Add(r.questionList[q]);
				}
				// Round List will trim down from the "All" list to just the current topic
				if (r.topicID == topicID) {
					roundList.Add(r);
				}
			}
		}
	}

	/// <summary>
	/// Counts answered keys among all of the topic's questions, e.g. 7 of 24 gives "Answered 7/24".
	/// An unknown topic yields an empty string.
	/// </summary>
	public string GetRoundCompletenessString( string _topicID) {

		if (!roundCompleteness.ContainsKey(_topicID)) {
			return string.Empty;
		}

		int answered = 0;

		for (int i=0; i<roundCompleteness[_topicID].Count; i++) {
			answered += QuestionManager.Instance.HasBeenAnswered (roundCompleteness[_topicID][i]) ? 1 : 0;
		}

		return string.Format("Answered {0}/{1}",answered, roundCompleteness[_topicID].Count);
	}


	private void InitRoundCards() {
		if (roundCardContainer != null) {
			// Passing true includes inactive children, so hidden cards are collected too.
			RoundCard[] cards = roundCardContainer.GetComponentsInChildren<RoundCard>(true);
			foreach (RoundCard card in cards) {
				roundCards.Add (card);
			}
		}
	}

	private void SetupRoundScreen () {
		// Set up the round data from the list of decoded rounds
		if (roundList.Count <= 0) {
			return;
		}
		if (roundCards.Count <= 0) {
			return;
		}

		// Seeding with the saved seed gives one player the same card layout across sessions.
		Random.InitState(SaveManager.Instance.GetRandomSeed());
		List<int> order = new List<int>();
		// Builds a permutation of 0..11 by inserting each j at a random position below j. For
		// example, j=0 gives [0], and j=1 must insert at 0, giving [1,0].
		for (int j=0; j<12; j++) {
			order.Insert (Random.Range (0,j),j);
		}


		RoundData drd;
		drd = roundList[currentRoundIndex];

		bool roundLocked = RoundLocked ();

		if (drd != null) {
			// Set up Cards 1-12
			for (int q = 0; q < drd.questionList.Count; q++) {
				// Numbering is global across rounds: round index 2 with order[q]=5 gives 2*12+5+1
				// = 30.
				int number = currentRoundIndex * 12 + order[q] + 1;

				// Retrieve question data
				string qd = drd.questionList [q];
				if (qd != null) {
					// Question q goes to card order[q], so the shuffle decides which card shows
					// it.
					RoundCard card = roundCards [order[q]];
					if (card != null) {
						card.SetCardDataFromQuestiondata (qd,number,roundLocked);
					}
				}
			}
		}

		if (roundTitle != null)
			roundTitle.text = drd.roundTitle;

		if (topicTitle != null)
			topicTitle.text = TopicManager.Instance.GetCurrentTopicTitle ();
        }
	
	public void RefreshRoundScreen () {
		SetupRoundScreen();
	}

	public int RoundCount() {
		return roundList.Count;
	}

	public int CurrentRound() {
		return currentRoundIndex;
	}

	/// <summary>
	/// Returns the first round with an unanswered question, or 0 when all rounds are complete or
	/// there are none.
	/// </summary>
	private int LastUnlockedRound () {
		for (int i=0; i<RoundCount(); i++) {
			if (!RoundComplete (i)) {
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Only resets the index; it neither reloads rounds nor redraws the screen.
	/// </summary>
	public void HandleTopicChange () {
		currentRoundIndex = LastUnlockedRound();

	}

	/// <summary>
	/// Wraps at both ends: with 5 rounds, index 4 plus 1 becomes 0, and 0 minus 1 becomes 4. Sound
	/// and redraw happen only when the index actually changes.
	/// </summary>
	public void NextRound(int increment) {
		AnalyticsManager.Instance.AM_SessionData_RoundSwitch ();

		int oldRound = currentRoundIndex;
		currentRoundIndex += increment;
		if (currentRoundIndex >= roundList.Count)
			currentRoundIndex = 0;
		if (currentRoundIndex < 0)
			currentRoundIndex = roundList.Count - 1;

		currentRoundIndex = Mathf.Clamp (currentRoundIndex, 0, roundList.Count-1);

		if (oldRound != currentRoundIndex) {
			AudioManager.Play ("RoundChange");
			RefreshRoundScreen ();
		}
	}

	/// <summary>
	/// A round is locked only when the previous round is incomplete and the round itself has no
	/// answered question. Round 0 is never locked, because RoundComplete(-1) is true.
	/// </summary>
	private bool RoundLocked () {
		if (forceUnlockedRounds) {
			return false;
		}
		bool bPreviousRoundComplete = RoundComplete (currentRoundIndex-1);
		bool bRoundAnswered = RoundHasAnsweredQuestion (currentRoundIndex);

		return !(
			bPreviousRoundComplete ||
			bRoundAnswered
		);
	}

	private bool RoundHasAnsweredQuestion (int roundIndex) {
		if (roundIndex<0)
			return false;

		RoundData drd = roundList [roundIndex];
		if (drd != null) {
			for (int q = 0; q<drd.questionList.Count; q++) {
				if (QuestionManager.Instance.HasBeenAnswered (drd.questionList [q])) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A negative index counts as complete, which unlocks the first round. A round with no
	/// questions also counts as complete.
	/// </summary>
	private bool RoundComplete (int roundIndex) {
		if (roundIndex<0) 
			return true;

		RoundData drd = roundList [roundIndex];
		if (drd != null) {
			for (int q = 0; q<drd.questionList.Count; q++) {
				if (!QuestionManager.Instance.HasBeenAnswered (drd.questionList [q])) {
					return false;
				}
			}
		}
		return true;
	}
		
	/// <summary>
	/// Maps each character through the table; any character outside a-z and 0-9 makes the whole
	/// result empty. The tables are built on demand if this runs before Start.
	/// </summary>
	public string EncodeString (string str) {
		if (encodeChar.Count <= 0 || decodeChar.Count <= 0) {
			// pre-awakes...
			SetUpEncodeDecode();
		}
		string strEncoded = string.Empty;
		for (int i=0; i<str.Length; i++) {
			if (encodeChar.ContainsKey(str[i])) {
				strEncoded += encodeChar[str[i]];
			} else {
				return string.Empty;
			}
		}
		return strEncoded;
	}

	/// <summary>
	/// Inverse of EncodeString, with the same all-or-nothing rule.
	/// </summary>
	public string DecodeString (string str) {
		if (encodeChar.Count <= 0 || decodeChar.Count <= 0) {
			// pre-awakes...
			SetUpEncodeDecode();
		}
		string strDecoded = string.Empty;
		for (int i=0; i<str.Length; i++) {
			if (decodeChar.ContainsKey (str [i])) {
				strDecoded += decodeChar [str [i]];
			} else {
				return string.Empty;
			}
		}
		return strDecoded;
	}

	/// <summary>
	/// Both tables pair the two 36-character strings by position, so decodeChar is the exact
	/// inverse of encodeChar. Clearing first keeps Add from throwing on duplicate keys when this
	/// runs again.
	/// </summary>
	private void SetUpEncodeDecode () {
		encodeChar.Clear ();
		decodeChar.Clear ();
		
		string valueString = "plmoknibuhjvygctfxrdzeswaq0123456789";
		string keyString = "abcdefghijklmnopqrstuvwxyz0123456789";
		
		for (int i=0; i<valueString.Length; i++) {
			encodeChar.Add (keyString [i], valueString [i]);
			decodeChar.Add (valueString [i], keyString [i]);
		}
	}

}
