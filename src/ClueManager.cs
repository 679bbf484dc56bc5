/*
 * Keeps the clue token balance, spends tokens on clue reveals and adds tokens from ads, round
 * completion and purchases. clueTokensTargetValue is the real balance; clueTokens is the displayed
 * value, which Update eases toward the target while coin particles and a coin loop sound play. The
 * add methods raise the target, reset the timer and save; BuyClue lowers the target directly. Clue
 * panels register through AddCluePanel, and the same clue index selects a panel and a cost.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using Trollpants.CloudOnce;

using CodeStage.AntiCheat.ObscuredTypes;

public class ClueManager : Singleton<ClueManager> {

	public enum ClueType{ None,  FileProp, Text, Nationality, RevealLetters};
	public GameObject getTokensPanel;
	/// <summary>
	/// Cost per clue index, e.g. index 1 costs 2.
	/// </summary>
	public static ObscuredInt[] panelCosts = {1,2,3,10};

	private float clueUpdateTimer = 0.0f;

	public ParticleSystem clueVOX;
	public ParticleSystem clueRevealVox;
	public Text clueTokenBalanceText;
	public ObscuredInt clueTokens = 20;
	/// <summary>
	/// Real balance: spending checks it and GetSaveTokenCount returns it, so tokens still counting
	/// up are included.
	/// </summary>
	public ObscuredInt clueTokensTargetValue = 20;
	private ObscuredInt clueTokensTextStartvalue = 20;
	private float clueUpdateTime = 2.0f;

	public List<CluePanel> cluePanels = new List<CluePanel> ();
	public List<Text> clueTokenBalanceTextList = new List<Text>();
	public List<ParticleSystem> coinDropParticles = new List<ParticleSystem>();
	/// <summary>
	/// Parallel to coinDropParticles and filled with false in Start, so Update calls Play or Stop
	/// only on a change.
	/// </summary>
	public List<bool> coinDropParticlesPlaying = new List<bool>();

	public List<Text> tokenCostText = new List<Text>();
	public List<Text> tokenAmountText = new List<Text> ();

	public List<GameObject> adPanels = new List<GameObject> ();

	void Start(){
		// Sets both values so nothing animates at start.
		SetTokenCount (CloudVariables.TokenCountCloud);
		UpdateClueBalanceText ();
		UpdateTokenText ();

		ManagerManager.Instance.clueManagerReady = true;

		for (int i = 0; i < coinDropParticles.Count; i++) {
			coinDropParticlesPlaying.Add (false);
		}
	}
		
	/// <summary>
	/// Duplicates are ignored and the list stays sorted by clueIndex.
	/// </summary>
	public void AddCluePanel(CluePanel cluePanel){
		if (!cluePanels.Contains (cluePanel)) {
			cluePanels.Add(cluePanel);

			if (cluePanels.Count > 1) {
				cluePanels.Sort (delegate(CluePanel a, CluePanel b){

					return a.clueIndex.CompareTo (b.clueIndex);
				});
			} 
		}
	}

	public void UpdateTokenText(){
		string Text2_99Token = IAPManager.Instance.GetPurchasePrice("com.seltetia.guessystars.cluetokensx50");
		string Text9_99Token = IAPManager.Instance.GetPurchasePrice("com.seltetia.guessystars.cluetokensx125");
		string Text19_99Token = IAPManager.Instance.GetPurchasePrice("com.seltetia.guessystars.cluetokensx250");

		// If any price is empty, ad panels are hidden and no text is filled; otherwise each text
		// list needs at least three entries.
		if (Text2_99Token == string.Empty || Text9_99Token == string.Empty || Text19_99Token == string.Empty) {
			foreach (GameObject g in adPanels) {
				g.SetActive (false);
			}

			return;
		} else {
			foreach (GameObject g in adPanels) {
				g.SetActive (true);
			}
		}

		if (tokenCostText [0]) {
			tokenCostText [0].text = Text2_99Token;
		}

		if (tokenCostText [1]) {
			tokenCostText [1].text = Text9_99Token;
		}

		if (tokenCostText [2]) {
			tokenCostText [2].text = Text19_99Token;
		}

		if (tokenAmountText [0]) {
			tokenAmountText [0].text = "50";
		}

		if (tokenAmountText [1]) {
			tokenAmountText [1].text = "125";
		}

		if (tokenAmountText [2]) {
			tokenAmountText [2].text = "250";
		}

	}

	void Update(){
		bool coinAnimPlaying = false;

		if (clueTokens != clueTokensTargetValue) {
			if (GameManager.Instance.doDebugLogs) {
				Debug.Log ("this.clueTokens != this.clueTokensTargetValue");
			}
			// Restarting from the shown value each frame eases the count: 20 toward 25 with the
			// timer at 1.5 of 2 gives percent 0.25 and (int)21.25 = 21.
			clueTokensTextStartvalue = clueTokens;
			clueUpdateTimer -= Time.deltaTime;

			float percent = 1.0f - (clueUpdateTimer / clueUpdateTime);
			// With the timer at or below zero the target is reached exactly; a BuyClue drop, which
			// does not reset the timer, then shows at once.
			percent = Mathf.Clamp(percent,0.0f,1.0f);
		
			clueTokens = (int)Mathf.Lerp (clueTokensTextStartvalue, clueTokensTargetValue, percent);
			// The coin loop fades out in the last 5 percent.
			coinAnimPlaying = percent < 0.95f;
			if(!coinAnimPlaying){
				MasterAudio.FadeOutAllOfSound("CoinsLoop",0.75f);
			}
			UpdateClueBalanceText ();
		}

		int cdpCount = coinDropParticles.Count;
		bool coinParticlePlaying = false;
		for (int i = 0; i < cdpCount; i++) {
			if (coinDropParticles [i] != null) {
				coinParticlePlaying = coinDropParticlesPlaying [i];
				if (coinAnimPlaying != coinParticlePlaying) {
					// Particle 1 stays stopped while the get-tokens panel is open.
					if (i == 1 && getTokensPanelActive) {
						coinDropParticles[i].Stop ();
						coinDropParticlesPlaying[i] = false;
					} else if (coinAnimPlaying) {
						coinDropParticles [i].Play ();
						coinDropParticlesPlaying[i] = true;
					} 
					else {
						coinDropParticles [i].Stop ();
						coinDropParticlesPlaying[i] = false;
					}
				}
			}
		}

		if (Input.GetKey (KeyCode.Escape) && GetTokensDialogOpen () == true)
		{
            HideGetTokensPanel();            
		}
	}

	//Coin Purchase
	bool getTokensPanelActive = false;
	public bool GetTokensDialogOpen(){
		return (getTokensPanel != null) && getTokensPanelActive;
	}

	/// <summary>
	/// Checks the real balance: target 5 buying index 1 leaves 3 and returns true; target 1 returns
	/// false unchanged.
	/// </summary>
	bool BuyClue(int index)
	{
		int cost = panelCosts [index];
		if (clueTokensTargetValue >= cost) {
			clueTokensTargetValue -= cost;
			UpdateClueBalanceText ();
			return true;
		}
		return false;
	}

	void PromptCannotAfford(int index)
	{
		int cost = panelCosts[index];
		if (GameManager.Instance.doDebugLogs) {
			Debug.Log ("Cannot afford - clue costs " + cost);
		}

		AudioManager.Play ("Wrong");

		// Yes opens the get-tokens panel; the other callbacks close the prompt.
		PromptBoxManager.Instance.ShowPromptBox ("NOT ENOUGH TOKENS", "You don't have enough tokens...\nGet some more?", 
			ShowGetTokensPanelNoParams, 
			PromptBoxManager.Instance.HidePromptBox,
			PromptBoxManager.Instance.HidePromptBox);
	}

	public void UpdateClueBalanceText()
	{
		for(int i = 0; i < clueTokenBalanceTextList.Count; i++)
		{
			clueTokenBalanceTextList[i].text = clueTokens.ToString();
		}
	}

	public bool RevealClue(int index)
	{
		// An out-of-range or refused index buys nothing but still refreshes panels and returns
		// true; false means only unaffordable.
		if (index < cluePanels.Count && QuestionManager.Instance.OKToRevealClue (index)) {
			if (BuyClue (index)) {
				// QuestionManager records the text from the call with true; the panel is then
				// called again with false.
				string clueText = cluePanels [index].RevealClue (true);
				QuestionManager.Instance.RevealClue (index, clueText);
				clueText = cluePanels [index].RevealClue (false);

				switch (index) {
				case 0:
					AudioManager.Play ("RevealClue");
					break;
				case 1:
					AudioManager.Play ("RevealClue2");
					break;
				case 2:
					AudioManager.Play ("RevealClue3");
					break;
				}

				AnalyticsManager.Instance.AM_SessionData_ClueRevealed (index);
			} else {
				PromptCannotAfford (index);
				AnalyticsManager.Instance.AM_SessionData_ClueCannotAfford (index);
				return false;

			}
		}

		for (int i = 0; i < cluePanels.Count; i++) {
			cluePanels [i].ProcessLockedOrUnlocked ();
		}
		return true;
	}

	public void RevealClueVOX(bool bFreshlyRevealed)
	{

		if (clueVOX) {
			clueVOX.gameObject.SetActive (true);
		}

		if (bFreshlyRevealed) {
			
			if (clueRevealVox) {
				AudioManager.Play ("RevealPropClue");
				clueRevealVox.gameObject.SetActive(true);
				clueRevealVox.Play (true);
			}

			if (GameManager.Instance.rotateObject) {
				GameManager.Instance.rotateObject.SetViewFromClueRevealPosition ();
			}
		}
	}

	void ShowGetTokensPanelNoParams(){
		ShowGetTokensPanel (true);
	}

    /// <summary>
    /// getTokensPanelActive is read by Update and GetTokensDialogOpen.
    /// </summary>
    public void ShowGetTokensPanel(bool bShow = true)
    {
		UpdateTokenText ();
        PromptBoxManager.Instance.HidePromptBox();
        if (getTokensPanel)
        {
            getTokensPanel.SetActive(bShow);
			getTokensPanelActive = bShow;

        }
    }

    public void HideGetTokensPanel()
    {
        ShowGetTokensPanel(false);
    }

	public void AddRoundCompleteTokens(){
		AddAdTokens(5);
	}

	/// <summary>
	/// Round completion and the debug button also pass here, so they count as an ad watched. The
	/// timer reset starts the count-up, e.g. 20 plus 2 reaches 22 over two seconds.
	/// </summary>
	public void AddAdTokens(int _addTokenCount = 2)
	{			
		AudioManager.Play ("CoinsLoop",1.0f);
		MasterAudio.FadeSoundGroupToVolume("CoinsLoop",1.0f,0.1f);

		AnalyticsManager.Instance.AM_SessionData_AdWatched ();
		clueTokensTextStartvalue = clueTokens;
		clueTokensTargetValue += _addTokenCount;
		clueUpdateTimer = clueUpdateTime;

		UpdateClueBalanceText();
		SaveClueCount();
	}

	public void Add100TokensDebug(){
		AddAdTokens (100);
	}
    

	public void AddPurchaseTokens(int tokens)
	{

		AudioManager.Play ("CoinsLoop",1.0f);
		MasterAudio.FadeSoundGroupToVolume("CoinsLoop",1.0f,0.1f);

		clueTokensTextStartvalue = clueTokens;
		clueTokensTargetValue += tokens;
		clueUpdateTimer = clueUpdateTime;

		UpdateClueBalanceText();
		SaveClueCount();
	}

	public int GetSaveTokenCount(){
		return clueTokensTargetValue;
	}

	public int GetTokenCount(){
		return clueTokens;
	}

	public void SetTokenCount(int tc){
		// Both values are set, so the display jumps without animating.
		clueTokens = clueTokensTargetValue = tc;
		UpdateClueBalanceText ();
	}

	public void SaveClueCount()
	{
		if (GameManager.Instance.doDebugLogs) {
			Debug.Log (":::::::::::::::::::::::::::::::::::::::::::::::::::SaveClueCount (ClueManager) calls SaveManager.Instance.SaveData()");
		}
		SaveManager.Instance.SaveData ();
	}

}
