/*
 * Keeps the player's progress in cloud variables: token count, answer-status string, shuffle seed
 * and user ID. SaveData copies live values from ClueManager and QuestionManager into these
 * variables and starts a cloud save. A save requested while one is in flight is deferred to Update
 * until the save-complete callback clears isSaving. The cloud callbacks registered in Awake drive
 * a one-time migration of an older local binary save, load completion and sign-out resets.
 * Whenever the round, clue and question managers all report ready, loaded values are pushed into
 * them and the round screen is redrawn.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Trollpants;
using Trollpants.CloudOnce;

/// <summary>
/// Shape of the legacy binary save file. During migration TC and AS become the token count and
/// answer-status cloud values.
/// </summary>
[System.Serializable]
public class SaveData {
	public int		TC;
	public string	AS=string.Empty;
	public string	TSD="TESTSAVEDATA";
}

public class SaveManager : Singleton<SaveManager> {

	public bool		cloudHasLoaded;
	public bool foundCloudStorage;
	/// <summary>
	/// isSaving is true from Cloud.Storage.Save until CloudSaveCompleteHandler. reSave records that
	/// a save was requested meanwhile, so Update issues one more.
	/// </summary>
	private bool isSaving;
	private bool reSave;
	private	bool			dbg_sm=false;

	public bool cloudLoginFailed;

	private	SaveData		saveData = new SaveData();
	/// <summary>
	/// Zero or less means unset; GetRandomSeed then fills it.
	/// </summary>
	public int randomSeed = -1;

	/// <summary>
	/// Restricts deserialization to SaveData: any other type name in the stream throws
	/// SerializationException, which LoadLocal does not catch.
	/// </summary>
	private sealed class SaveDataBinder : SerializationBinder {
		public override Type BindToType(string assemblyName, string typeName) {
			if (typeName == typeof(SaveData).FullName) {
				return typeof(SaveData);
			}
			throw new SerializationException("Unexpected type in save file: " + typeName);
		}
	}

	void Awake() {
		foundCloudStorage = false;
		// Survives scene loads, so the cloud handlers below stay attached.
		DontDestroyOnLoad(transform.gameObject);

		// need to register here for callbacks or calls from the cloud manager will not have an effect...
		Cloud.OnInitializeComplete += CloudInitializeCompleteHandler;
		Cloud.OnCloudLoadComplete += CloudLoadCompleteHandler;
		Cloud.OnSignInFailed += SignInFailedHandler;
		Cloud.OnCloudSaveComplete += CloudSaveCompleteHandler;

	}

	void Start() {
		ManagerManager.Instance.saveManagerReady = true;
	}

	void Update() {
		if(reSave && !isSaving) {
			if(dbg_sm) {
				Debug.Log (">>>>>>>>>>>>>>>>>SAVE MANAGER : ReSave Requested from Update");
				Debug.Log (":::::::::::::::::::::::::::::::::::::::::::::::::::reSave (SaveManager) calls SaveManager.Instance.SaveData()");}
			reSave = false;
			SaveData ();
		}
	}

	void SignInFailedHandler() {
		if(dbg_sm) {Debug.Log ("::::::::::::::::::::SaveManager SignInFailedHandler ");}
		cloudLoginFailed = true;
		// Unsubscribes after the first failure, so later failures no longer reach this handler.
		Cloud.OnSignInFailed -= SignInFailedHandler;
	}

	/// <summary>
	/// On sign-in, it loads cloud data only once RoundManager is ready. On sign-out, it blanks the
	/// variables to empty status, 20 tokens and seed -1, pushes them into the managers if all are
	/// ready, then deletes the local cloud cache.
	/// </summary>
	public void Cloud_OnSignedInChanged(bool _signedIn) {
		if(dbg_sm) {Debug.Log (">>>>>>>>>>>>>>>>>>Save Manager detects Login change Logged in " + _signedIn);}
		if (_signedIn) {

			if(ManagerManager.Instance.roundManagerReady) {
				if(dbg_sm) {Debug.Log (":::::::::::::::::::::::::::::::::::::::::::::::::::Cloud_OnSignedInChanged (SaveManager) calls Cloud.Storage.Load()");
					Debug.Log (":::::::::::::::::::::::::::::::::::::::::::::::::::Cloud_OnSignedInChanged user ID " + CloudVariables.UserIDCloud);
				}
				Cloud.Storage.Load ();
			}
		} else {
			// player signs out to get different player ID
			// Clear data to blank state and reload 

			CloudVariables.QuestionStatusCloud=String.Empty;
			CloudVariables.TokenCountCloud=20;
			CloudVariables.RandomSeedCloud=-1;
			if(ManagerManager.Instance.roundManagerReady  && ManagerManager.Instance.clueManagerReady  && ManagerManager.Instance.questionManagerReady) {
				Cloud.forceSaveValuesTimeStampToOld = true;
				ClueManager.Instance.SetTokenCount(CloudVariables.TokenCountCloud);
				QuestionManager.Instance.ForceResetAnswerStatus();
				if(dbg_sm) {Debug.Log("Local User Logout!!!! All Managers OK - setting manager data and refreshing");}
				QuestionManager.Instance.RefreshAnswerStatus();
				RoundManager.Instance.RefreshRoundScreen();
			}
			if(dbg_sm) {Debug.Log("::::::::::::::::::::::::::::::::::Cloud.Storage.DeleteLocal() Cloud_OnSignedInChanged");}
			Cloud.Storage.DeleteLocal (); // clear up the local file store
			Cloud.forceSaveValuesTimeStampToOld = false;
		}
	}

	/// <summary>
	/// Requests made during a save only set reSave, so several of them collapse into a single
	/// follow-up save.
	/// </summary>
	public void SaveData() {
		if(dbg_sm) {Debug.Log (">>>>>>>>>>>>>>>>>SaveManager SaveData Called");}

		if(isSaving) {

			if(dbg_sm) {Debug.Log (">>>>>>>>>>>>>>>>>SaveManager SaveData Currently saving request resave!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");}
			reSave = true;
			return;
		}


		if(dbg_sm) {Debug.Log (">>>>>>>>>>>>>>>>>SaveManager SaveData user ID " + CloudVariables.UserIDCloud + " being set to " +Cloud.PlayerDisplayName) ;}
		CloudVariables.UserIDCloud = Cloud.PlayerDisplayName;
		CloudVariables.TokenCountCloud= ClueManager.Instance.GetSaveTokenCount();
		CloudVariables.QuestionStatusCloud=QuestionManager.Instance.GetAnswerStatusString();
		CloudVariables.RandomSeedCloud=randomSeed;

		// The timestamp flag raised here is not lowered again in this method.
		if(CloudVariables.UserIDCloud == string.Empty){// for logout case so logout gets saved as new!
			if(dbg_sm) {Debug.Log (">>>>>>>>>>>>>>>>>SaveManager SaveData user ID is empty - force save to old for overwrite");}
			Cloud.forceSaveValuesTimeStampToOld = true;
		}

		isSaving = true;
		Cloud.Storage.Save();

		if(dbg_sm) {
			Debug.Log ("SAVED CloudVariables.QuestionStatusCloud " + CloudVariables.QuestionStatusCloud);
			Debug.Log ("SAVED CloudVariables.TokenCountCloud " + CloudVariables.TokenCountCloud);
			Debug.Log ("SAVED CloudVariables.RandomSeedCloud " + CloudVariables.RandomSeedCloud);
			Debug.Log ("SAVED CloudVariables.UserIDCloud " + CloudVariables.UserIDCloud);
		}
	}

	void CloudSaveCompleteHandler(bool bSuccess) {
		if(dbg_sm) {Debug.Log (">>>>>>>>>>>>>>>>>SAVE MANAGER : CloudSaveCompleteHandler " + bSuccess.ToString());}
		isSaving = false;
	}

	/// <summary>
	/// Reads the legacy savegame.gd from persistent data into saveData, returning false when the
	/// file is absent. Exceptions from opening or deserializing reach the caller.
	/// </summary>
	public bool LoadLocal() {
		// load local copies legacy for conversion in different manager :
		bool bFileExists = false;
		if(dbg_sm) {Debug.Log ("SaveManager: LoadLocal");}
		if (File.Exists (Application.persistentDataPath + "/savegame.gd")) {
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new SaveDataBinder();
			FileStream file = File.Open(Application.persistentDataPath + "/savegame.gd", FileMode.Open);
			if (file != null) {
				saveData = (SaveData)bf.Deserialize (file);
				file.Close ();
				bFileExists = true;
			}
		}
		return bFileExists;
	}

	/// <summary>
	/// Migration runs at most once per install, because the PlayerPrefs flag is set before loading,
	/// so a failed or empty load is never retried. When the legacy file loads, its values plus the
	/// current seed and display name are saved and true is returned; every other path returns
	/// false.
	/// </summary>
	public bool CheckForOldDataConversion() {
		// Moving from PlayerPrefs to using cloud for data
		// Check for PlayerPrefs first - convert to cloud
		if (!PlayerPrefs.HasKey("ConvertedToCloudData")) {
			if(dbg_sm) {Debug.Log (">>>>>>>>>>>>>>>>>SAVE MANAGER: Converting to new cloud storage Data!!!!");}
			PlayerPrefs.SetInt ("ConvertedToCloudData",1);
			if (LoadLocal()) {
				// local file already saved to saveData for conversion
				// make sure randomseed set
				if(dbg_sm) {
					Debug.Log (">>>>>>>>>>>>>>>>>SAVE MANAGER: LOCAL EXISTS - CONVERTING TO NEW CLOUD");
					Debug.Log(saveData.AS);
					Debug.Log(saveData.TC);
					Debug.Log(randomSeed);
				}

				CloudVariables.TokenCountCloud  = saveData.TC;
				CloudVariables.QuestionStatusCloud  = saveData.AS;
				CloudVariables.RandomSeedCloud = randomSeed;
				CloudVariables.UserIDCloud = Cloud.PlayerDisplayName;
				Cloud.Storage.Save();
				return true;
			}
			else {
				// fresh starters use cloud no old data to worry about...
				if(dbg_sm){Debug.Log (">>>>>>>>>>>>>>>>>SAVE MANAGER: NO LOCAL SAVES - FRESH INSTALL USE CLOUD");}
			}

		
		}
		// done with conversion - all future loads will be cloud loads
		else {
			if(dbg_sm){Debug.Log (">>>>>>>>>>>>>>>>>OLD DATA CONVERSION DONE");}
		}
		if(dbg_sm) {
			Debug.Log (">>>>>>>>>>>>>>>>>SAVE MANAGER LOADS FROM CLOUD");
			Debug.Log ("AS2 : " + CloudVariables.QuestionStatusCloud);
			Debug.Log ("TC2 : " + CloudVariables.TokenCountCloud);
			Debug.Log ("RS2 : " + CloudVariables.RandomSeedCloud);
			Debug.Log ("UN2 : " + CloudVariables.UserIDCloud);
		}

		return false;
	}

	/// <summary>
	/// These getters read the cloud variables directly, so they reflect the latest load, reset or
	/// SaveData call.
	/// </summary>
	public string GetSavedAS() {
		return CloudVariables.QuestionStatusCloud;
	}

	public int GetSavedTC() {
		return CloudVariables.TokenCountCloud;
	}


	void CloudLoadCompleteHandler(bool bSuccess) {

		if(dbg_sm) {
			Debug.Log (">>>>>>>>>>>>>>>>>SAVE MANAGER : CloudLoadCompleteHandler " + bSuccess.ToString());
			Debug.Log ("AS : " + CloudVariables.QuestionStatusCloud);
			Debug.Log ("TC : " + CloudVariables.TokenCountCloud);
			Debug.Log ("RS : " + CloudVariables.RandomSeedCloud);
			Debug.Log ("ID : " + CloudVariables.UserIDCloud);
		}
		// The seed is copied before the managers refresh, so the RefreshRoundScreen below shuffles
		// with the loaded seed.
		randomSeed = CloudVariables.RandomSeedCloud;

		cloudHasLoaded = true;
		foundCloudStorage = bSuccess;
		ManagerManager.Instance.DisplayStatuses();
		// If any of the three managers is not ready yet, nothing is pushed or redrawn here.
		if(ManagerManager.Instance.roundManagerReady  && ManagerManager.Instance.clueManagerReady  && ManagerManager.Instance.questionManagerReady) {
			// If the cloud has finished loading after all the managers have delivered their default values - need to update with cloud values
			// then refresh the screen with updated card data = aka correct status on round cards
			if(dbg_sm) {Debug.Log("All Managers OK - setting manager data and refreshing");}
			ClueManager.Instance.SetTokenCount(CloudVariables.TokenCountCloud);
			QuestionManager.Instance.RefreshAnswerStatus();
			RoundManager.Instance.RefreshRoundScreen();
		}
	}

	void CloudInitializeCompleteHandler() {
		if(dbg_sm) {
			Debug.Log (">>>>>>>>>>>>>>>>>CloudInitializeCompleteHandler");
			Debug.Log(">>>>>>>>>>>>>>>>>Cloud....SIGNED IN " +Cloud.IsSignedIn.ToString());
		}
		// Migration is attempted as soon as the cloud layer finishes initializing, whether or not
		// the player is signed in.
		CheckForOldDataConversion();
	}

	private	void	NewCloudValuesHandler(string[] changedIDs) {
		if(dbg_sm){
			Debug.Log (">>>>>>>>>>>>>>>>>>>>SAVE MANAGER : NewCloudValuesHandler");
			for(int i=0; i< changedIDs.Length; i++) {
				Debug.Log ("CLOUD ID " + changedIDs[i] + " CHANGED");
			}
			Debug.Log ("AS : " + CloudVariables.QuestionStatusCloud);
			Debug.Log ("TC : " + CloudVariables.TokenCountCloud);
			Debug.Log ("RS : " + CloudVariables.RandomSeedCloud);
			Debug.Log ("UN : " + CloudVariables.UserIDCloud);
		}
	}

	public int GetRandomSeed() {
		// Any value of 0 or less triggers SetRandomSeed first, so the result is positive.
		if (randomSeed <= 0 ) {
			SetRandomSeed ();
		}
		return randomSeed;
	}

	public void SetRandomSeed(int _randomSeed) {
		randomSeed = _randomSeed;
	}

	/// <summary>
	/// Prefers a positive seed stored in PlayerPrefs. Otherwise it seeds Unity's global generator
	/// from the clock, draws a value from 1 to 9999998 and stores it.
	/// </summary>
	private void SetRandomSeed() {
		if (randomSeed <= 0) {
			if (PlayerPrefs.HasKey ("RandomSeed") && PlayerPrefs.GetInt ("RandomSeed")>0) {
				SetRandomSeed(PlayerPrefs.GetInt ("RandomSeed"));
			}
			else {
				// Example: at 12:00:07.345 the clock seed is 345*1000+7 = 345007.
				UnityEngine.Random.InitState ((int)(DateTime.Now.Millisecond * 1000f) + DateTime.Now.Second);
				randomSeed = UnityEngine.Random.Range (1, 9999999);
				PlayerPrefs.SetInt ("RandomSeed", randomSeed);
			}
			// null case: when no local data and no login, no card nums will be set in cloudOnce
			if (CloudVariables.UserIDCloud == string.Empty) {
				if(dbg_sm) {Debug.Log (">>>>>>>>>>>>>>>>>>>>>>Save Manager SetRandomSeed NULL USER so Calling SaveCloud!");}
				// SaveData copies the new seed into RandomSeedCloud before saving.
				SaveData ();
			}
		}
	}
}
