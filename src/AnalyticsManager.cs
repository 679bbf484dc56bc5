/*
 * Sends Unity Analytics custom events and keeps per-session counters that are posted together on
 * request. Each event is gated by analyticsBitMask, where bit n enables the AnalyticsID with value
 * n. The mask is 0 until SetAnalyticsBitMask is called, so nothing is posted before then. Counters
 * are reset on Awake and grow through the AM_SessionData_ methods, some of which the event methods
 * call themselves. AM_PostSessionData reads the counters without resetting them.
 */
using UnityEngine.Analytics;
using UnityEngine;
using System.Collections.Generic;

public class AnalyticsManager : Singleton< AnalyticsManager > 
{
	// Analytics enums matching Server Side Custom Analytics
	public enum AnalyticsID
	{
		Session = 0,
		SessionClues,
		SessionLength,
		PurchaseTokens,
		ViewCard,
		AnswerCorrect,
		AnswerWrong,
		RequestAd,
	};

	/// <summary>
	/// Bit n turns on AnalyticsID n; for example, a mask of 129 sets bits 0 and 7, which enables
	/// only Session and RequestAd.
	/// </summary>
	private int analyticsBitMask;

	//	Session Data
	private int session_RoundSwitches;
	private int session_CardViews;
	private int session_Guesses;
	private int session_GuessesCorrect;
	private int session_GuessesIncorrect;
	private int session_AdsWatched;
	private int session_AdsRequested;
	private int session_Time;

	/// <summary>
	/// These arrays are indexed by level, so the level passed to the counting methods must be 0 to
	/// 3 or the array access throws IndexOutOfRangeException.
	/// </summary>
	private int[] session_TokensPurchased = new int[4];
	private int[] session_CluesRevealed = new int[4];
	private int[] session_CluesCannotAfford = new int[4];

	/// <summary>
	/// Prints only happen when this flag is set and the matching mask bit is on as well.
	/// </summary>
	private bool debugAnalytics = true;

	//---------------------------------------
	public void SetAnalyticsBitMask(int bitmask)
	{
		analyticsBitMask = bitmask;
	}

	//---------------------------------------
	private bool PostAnalytics(AnalyticsID id)
	{
		// Shifts 1 left by the enum value: AnswerWrong is 6, so the bit checked is 64.
		int check = (1 << (int)id);
		return ((analyticsBitMask & check) != 0);
	}

	//---------------------------------------
	public void AM_ResetSessionData()
	{
		session_RoundSwitches = 0;
		session_CardViews = 0;
		session_Guesses = 0;
		session_GuessesCorrect = 0;
		session_GuessesIncorrect = 0;
		session_TokensPurchased[0] = 0;
		session_TokensPurchased[1] = 0;
		session_TokensPurchased[2] = 0;
		session_TokensPurchased[3] = 0;

		session_CluesRevealed[0] = 0;
		session_CluesRevealed[1] = 0;
		session_CluesRevealed[2] = 0;
		session_CluesRevealed[3] = 0;

		session_CluesCannotAfford[0] = 0;
		session_CluesCannotAfford[1] = 0;
		session_CluesCannotAfford[2] = 0;
		session_CluesCannotAfford[3] = 0;
		{
		session_AdsWatched = 0;
		session_AdsRequested = 0;
		// Stores the start time in whole seconds. Duration is later the truncated current time
		// minus this value, so a reset at 12.7 s and a post at 300.2 s report 288.
		session_Time = (int)Time.realtimeSinceStartup;	
	}
	}

	public void AM_SessionData_RoundSwitch()
	{
		session_RoundSwitches++;
	}

	public void AM_SessionData_CardView()
	{
		session_CardViews++;
	}

	public void AM_SessionData_Guess()
	{
		session_Guesses++;
	}

	public void AM_SessionData_GuessCorrect()
	{
		session_GuessesCorrect++;
	}

	public void AM_SessionData_GuessIncorrect()
	{
		session_GuessesIncorrect++;
	}

	public void AM_SessionData_TokenPurchase(int level)
	{
		session_TokensPurchased[level]++;
	}

	public void AM_SessionData_AdWatched()
	{
		session_AdsWatched++;
	}

	public void AM_SessionData_AdRequested()
	{
		session_AdsRequested++;
	}

	public void AM_SessionData_ClueRevealed(int level)
	{
		session_CluesRevealed[level]++;
	}

	public void AM_SessionData_ClueCannotAfford(int level)
	{
		session_CluesCannotAfford[level]++;
	}

	//------------------------------------------
	public void AM_PostSessionData()
	{
		// Posting does not clear the counters, so a second call without AM_ResetSessionData
		// reports running totals since the last reset.
		if(PostAnalytics(AnalyticsID.Session))
		{
			string EventName = "SessionData";
			var ParamData = new Dictionary<string,object>();
			ParamData.Add("rounds",session_RoundSwitches);
			ParamData.Add("cards",session_CardViews);
			ParamData.Add("guess",session_Guesses);
			ParamData.Add("guessY",session_GuessesCorrect);
			ParamData.Add("guessN",session_GuessesIncorrect);
			ParamData.Add("tokens0",session_TokensPurchased[0]);
			ParamData.Add("tokens1",session_TokensPurchased[1]);
			ParamData.Add("tokens2",session_TokensPurchased[2]);
			ParamData.Add("tokens3",session_TokensPurchased[3]);
			// Duration runs from the last reset to this call; the debug print below computes it
			// again, so the two can differ by one second.
			ParamData.Add("duration",((int)Time.realtimeSinceStartup - session_Time));

			Analytics.CustomEvent(EventName, ParamData);

		}

		if(PostAnalytics(AnalyticsID.SessionClues))
		{
			string EventName = "SessionDataClues";
			var ParamData = new Dictionary<string,object>();
			ParamData.Add("clues0",session_CluesRevealed[0]);
			ParamData.Add("clues1",session_CluesRevealed[1]);
			ParamData.Add("clues2",session_CluesRevealed[2]);
			ParamData.Add("clues3",session_CluesRevealed[3]);
			ParamData.Add("cluesna0",session_CluesCannotAfford[0]);
			ParamData.Add("cluesna1",session_CluesCannotAfford[1]);
			ParamData.Add("cluesna2",session_CluesCannotAfford[2]);
			ParamData.Add("cluesna3",session_CluesCannotAfford[3]);

			Analytics.CustomEvent(EventName, ParamData);
		}

		if(debugAnalytics)
		{
			if(PostAnalytics(AnalyticsID.Session))
			{
				print ("POST SESSION DATA");
				print ("rounds: " + session_RoundSwitches);
				print ("cards: " + session_CardViews);
				print ("guess: " + session_Guesses);
				print ("guessY: " + session_GuessesCorrect);
				print ("guessN: " + session_GuessesIncorrect);
				print ("tokens0: " + session_TokensPurchased[0]);
				print ("tokens1: " + session_TokensPurchased[1]);
				print ("tokens2: " + session_TokensPurchased[2]);
				print ("tokens3: " + session_TokensPurchased[3]);
				print ("duration: " + ((int)Time.realtimeSinceStartup - session_Time) + "s");
			}
			if(PostAnalytics(AnalyticsID.SessionClues))
			{
				print ("clues0: " + session_CluesRevealed[0]);
				print ("clues1: " + session_CluesRevealed[1]);
				print ("clues2: " + session_CluesRevealed[2]);
				print ("clues3: " + session_CluesRevealed[3]);
				print ("cluesna0: " + session_CluesCannotAfford[0]);
				print ("cluesna1: " + session_CluesCannotAfford[1]);
				print ("cluesna2: " + session_CluesCannotAfford[2]);
				print ("cluesna3: " + session_CluesCannotAfford[3]);
			}
		}
	}

	//---------------------------------------
	public void AM_PurchaseTokens(int tokenLvl, int tokenCount)
	{
		if(PostAnalytics(AnalyticsID.PurchaseTokens))
		{
			string EventName = "PurchaseTokens";
			
			var ParamData = new Dictionary<string,object>();
			
			ParamData.Add("Tokens", tokenLvl);
			
			ParamData.Add("TokenCount",tokenCount);

			Analytics.CustomEvent(EventName,ParamData);
			if(debugAnalytics)
			{
				print (string.Format("PurchaseTokens\nTokens {0}\nTokenCount {1}",tokenLvl, tokenCount));				
			}
		}


		// The session counter is incremented even when the PurchaseTokens bit is off, so session
		// totals do not depend on the mask.
		AM_SessionData_TokenPurchase(tokenLvl);
	}

	//------------------------------------------
	public void AM_ViewCard(string cardID)
	{
		if(PostAnalytics(AnalyticsID.ViewCard))
		{
			string EventName = "ViewCard";
			var ParamData = new Dictionary<string,object>();
			
			ParamData.Add("id",cardID);
			
			Analytics.CustomEvent(EventName,ParamData);

			if(debugAnalytics)
			{
				print (string.Format("ViewCard\nViewCard {0}",cardID));				
			}
		}

		// As with token purchases, card views are counted for the session whatever the mask holds.
		AM_SessionData_CardView();
	
	}

	//---------------------------------------
	public void AM_GiveAnswerCorrect(string cardID, int CluesRevealed)
	{
		// Neither answer method touches the session guess counters; those are raised only through
		// the AM_SessionData_Guess methods.
		if(PostAnalytics(AnalyticsID.AnswerCorrect))
		{

			string EventName = "AnswerY";
			var ParamData = new Dictionary<string,object>();
			
			// The id joins the card and the clue count; for example, card "A7" with 2 clues gives
			// "A7:2".
			ParamData.Add("id",cardID + ":" + CluesRevealed);
			ParamData.Add("clues",CluesRevealed);
			
			Analytics.CustomEvent(EventName,ParamData);
			if(debugAnalytics)
			{
				print (string.Format("AM_GiveAnswerCorrect\ncardID {0}\nclues {1}",cardID + ":" + CluesRevealed,CluesRevealed));				
			}


			}

	}



	//---------------------------------------
	public void AM_GiveAnswerIncorrect(string cardID, int CluesRevealed, string answerGiven)
	{
		if(PostAnalytics(AnalyticsID.AnswerWrong))
		{

			string EventName = "AnswerN";
			var ParamData = new Dictionary<string,object>();
			
			ParamData.Add("id",cardID);
			ParamData.Add("clues",CluesRevealed);
			// Packs the card, the given answer and the clue count into one value as
			// card:answer:clues.
			ParamData.Add("answer",cardID + ":" + answerGiven + ":" + CluesRevealed.ToString()); 
			
			Analytics.CustomEvent(EventName,ParamData);
			if(debugAnalytics)
			{
				print (string.Format("AM_GiveAnswerIncorrect\ncardID {0}\nclues {1}\nanswer {2}",cardID,CluesRevealed, answerGiven));
			}
			}

	}


	//------------------------------------------
	public void AM_RequestAd(int tokenCount)
	{
		// Only the event is sent here; AdManager raises the request counter separately through
		// AM_SessionData_AdRequested.
		if(PostAnalytics(AnalyticsID.RequestAd))
		{
			string EventName = "RequestAd";
			var ParamData = new Dictionary<string,object>();
			
			ParamData.Add("TokenCount",tokenCount);

			Analytics.CustomEvent(EventName,ParamData);

		}

	}


	//---------------------------------------
	void Awake()
	{
		// Resetting at Awake sets session_Time to the time since startup, which is the reference
		// for the posted duration.
		AM_ResetSessionData ();
	}

}
