/*
 * Checks a remote version file at startup and compares its bundle and intro-text versions against
 * the ones saved in PlayerPrefs. If the remote bundle version is newer, it downloads the card
 * asset bundle to a file, then loads the bundle from that file. Awake builds a random query string
 * that is appended to each request. Start reads the stored versions and runs LoadVersion and
 * HandleBundleVersion side by side, linked through versionData. Each path of HandleBundleVersion
 * and the download ends in SetBundlesLoadsComplete, which records a status string and loads the
 * saved file.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections.Generic;

public class AssetManager : Singleton<AssetManager> {

	public AssetBundle cardBundle;
	public bool cardBundleLoaded = false;

	public string status = "Nothing";
	public string AssetName;
	public bool allowBundleLoad = true;

	/// <summary>
	/// Request URL for the card bundle; the random query string from Awake is appended on each
	/// download.
	/// </summary>
	string cardBundleURL = "http://www.bundles.example/GSData3/cardbundleAndroid3";


	/// <summary>
	/// Bundle version stored after the last successful load, or -1 when none is stored; a greater
	/// remote version triggers a download.
	/// </summary>
	int playerPrefsBundleVersion = -1;
	public int playerPrefsIntroTextVersion = -1;
	public int playerPrefsTopicTextVersion = -1;

	public string cardBundleName = string.Empty;
	public string URL = string.Empty;

	/// <summary>
	/// Shared by the coroutines: bundleVersion is polled while -1, and LoadVersion sets negative
	/// codes on failure: -2 network error, -3 timeout, -4 invalid data.
	/// </summary>
	public myVersionData versionData = new myVersionData();
	string VersionURL3 = "http://bundles.example/GSData3/version3.json";



	string randomNumberString = string.Empty;

	public bool displayTopicSelect = false;
	public bool highlightNewTopic = false;

	public List<string> bundleNames = new List<string>();

//MasterAudio
	public Transform masterAudioTransform;

	/// <summary>
	/// Status of the last bundle step, empty until one finishes, e.g. "UptoDate", "LoadOK" or
	/// "LoadError:" followed by the message.
	/// </summary>
	public string bundleLoadsComplete = string.Empty;

	bool debug_am = true;

	/// <summary>
	/// Set by LoadVersion only when the remote bundle version is newer than the stored one.
	/// </summary>
	private bool downloadNewVersion = false;
	private float versionCheckTimeOut = -1.0f;
	private float versionTimeOutDuration = 10.0f;


	void Awake(){
		
		status = "Awake";
		Application.targetFrameRate = 60;

		allowBundleLoad = true;
		DontDestroyOnLoad(transform);
		if(masterAudioTransform){
			DontDestroyOnLoad(masterAudioTransform);
		}

		randomNumberString = "?a=";

		//Add random string to stop caching
		UnityEngine.Random.InitState (DateTime.Now.Millisecond);
		// Ten digits seeded from the current millisecond give each launch a different query, so a
		// cached response is not reused.
		for (int i = 0; i < 10; i++) {
			randomNumberString += UnityEngine.Random.Range (0, 10).ToString ();
		}
	}
		
	// Use this for initialization
	void Start () {
		bundleSaveFilename = Application.persistentDataPath + "/BundleData";
		// 3 * 1024 * 1024 = 3,145,728 bytes.
		Caching.maximumAvailableDiskSpace =  3*1024*1024;

		status = "Start";

		bundleLoadsComplete = string.Empty;

		timeElapsed = 0;
		playerPrefsBundleVersion = GetBundleVersion ();
		playerPrefsIntroTextVersion = GetIntroTextVersion ();
		playerPrefsTopicTextVersion = GetTopicTextVersion ();

		status = "Start LoadVersion";

		// HandleBundleVersion idles until LoadVersion moves bundleVersion off -1.
		StartCoroutine(LoadVersion());
		StartCoroutine(HandleBundleVersion());
	}

	/// <summary>
	/// The bundle is loaded from the saved file whether that file was just written or kept from an
	/// earlier run.
	/// </summary>
	void SetBundlesLoadsComplete(string _id){
		bundleLoadsComplete = _id;
		if (debug_am) {
			Debug.Log ("SetBundlesLoadsComplete " + _id);
		}
		LoadLocalAssetBundle ();
	}


	public IEnumerator HandleBundleVersion(){
		
		StartProgressManager.Instance.SetProgressText ("Getting Version Data");
		while (versionData.bundleVersion == -1) {
			yield return null;
		}


		// LoadVersion's failure paths leave this false, so a failed version check falls back to
		// the earlier file, reported as "UptoDate".
		if (downloadNewVersion) {
			StartProgressManager.Instance.SetProgressText ("Getting Data");
			if(debug_am){
				Debug.Log("$$$$$$$$$$$$$$$$DOWNLOAD BUNDLES version = " + versionData.bundleVersion);
			}
			StartCoroutine (DownloadAndCacheCardData ());
		} else {
			if(debug_am){
				Debug.Log("$$$$$$$$$$$$$$$$BUNDLES UP TO DATE= " + versionData.bundleVersion);
			}
			SetBundlesLoadsComplete ("UptoDate");
		}
	}


	public IEnumerator LoadVersion(){
	
		StartProgressManager.Instance.SetProgressText ("Loading version data");

		// Real time keeps the 10 second limit independent of the time scale.
		versionCheckTimeOut = Time.realtimeSinceStartup;

		if (debug_am) {
			Debug.Log ("$$$$$$$$$$ IEnumerator LoadVersion()");
		}
		using (WWW www = new WWW (VersionURL3+randomNumberString)) 
		{
			while(!www.isDone && (Time.realtimeSinceStartup - versionCheckTimeOut < versionTimeOutDuration)){
				yield return null;
			}

			// Reaching the limit counts as a timeout even if the request finished that frame;
			// leaving the using block disposes the request.
			if (Time.realtimeSinceStartup - versionCheckTimeOut >= versionTimeOutDuration) {
				versionData.bundleVersion = -3;
				yield break;
			}

			if(!string.IsNullOrEmpty(www.error))
			{
				if (debug_am) {
					Debug.Log ("$$$$$$$$$$www has an error " + www.error);
				}
				versionData.bundleVersion = -2;
				yield break;
			}


			string versionString = www.text;

			// A null result and malformed JSON both yield a fresh object, which ValidateData then
			// judges.
			try {
				versionData = JsonUtility.FromJson<myVersionData>(versionString) ?? new myVersionData();
			} catch (ArgumentException) {
				versionData = new myVersionData();
			}

			if(!versionData.ValidateData()){
				Debug.LogError ("Version File is Invalid JSON format");
				versionData.bundleVersion = -4;
				yield break;
			}

			// '#' marks a line break in the body; a "<NEW TOPIC>" marker sets highlightNewTopic
			// and is removed.
			versionData.introTextBody = versionData.introTextBody.Replace('#','\n');

			displayTopicSelect = false;
			if (versionData.introTextBody.Contains ("<NEW TOPIC>")) {
				highlightNewTopic = true;
				versionData.introTextBody = versionData.introTextBody.Replace ("<NEW TOPIC>", string.Empty);
			}


			if (debug_am) {
				Debug.Log ("(\"$$$$$$$$$$Found  ==>" + www.text + "<== vs " + versionData.bundleVersion);
			}

		
			SetAnalyticsBitMask (versionData.analyticsMask);
			if (debug_am) {
				Debug.Log ("Analytics bit flag = " + versionData.analyticsMask);
			}

			// With no stored key the stored version is -1, so e.g. remote 5 against stored -1
			// downloads.
			if (versionData.bundleVersion > playerPrefsBundleVersion) {
				downloadNewVersion = true;
			}

			// Intro text already seen is blanked and topic select shown instead: stored 3 vs
			// remote 3 blanks it; remote 4 keeps it and stores 4 at once.
			if (versionData.introTextVersion <= playerPrefsIntroTextVersion) {
				versionData.introTextTitle = string.Empty;
				versionData.introTextBody = string.Empty;
				displayTopicSelect = true;
			}else{
				SetIntroTextVersion(versionData.introTextVersion);
			}
		}	
	}

	private void SetAnalyticsBitMask(int bits){
		AnalyticsManager.Instance.SetAnalyticsBitMask(bits);

	}

	/// <summary>
	/// Returns -1 when the key is absent; the intro and topic text getters follow the same pattern
	/// with their own keys.
	/// </summary>
	int GetBundleVersion(){
		string key = "ABV";
		if (PlayerPrefs.HasKey (key)) {
			int result = PlayerPrefs.GetInt (key);
			return result;
		}
		return -1;
	}

	void SetBundleVersion(int version){
		string key = "ABV";
		PlayerPrefs.SetInt (key, version);
	}

	int GetIntroTextVersion(){
		string key = "ITV";
		if (PlayerPrefs.HasKey (key)) {
			int result = PlayerPrefs.GetInt (key);
			return result;
		}
		return -1;
	}

	void SetIntroTextVersion(int version){
		string key = "ITV";
		PlayerPrefs.SetInt (key, version);
	}

	int GetTopicTextVersion(){
		string key = "TTV";
		if (PlayerPrefs.HasKey (key)) {
			int result = PlayerPrefs.GetInt (key);
			return result;
		}
		return -1;
	}

	void SetTopicTextVersion(int version){
		string key = "TTV";
		PlayerPrefs.SetInt (key, version);
	}





	float timeElapsed = 0.0f;
	float bundleCheckTimeOut = -1.0f;

	IEnumerator DownloadAndCacheCardData()
	{
		timeElapsed =  0.0f;

		if(debug_am){
			Debug.Log("$$$$$$$$$$$$DownloadAndCacheCardData STARTS " + cardBundleURL);
		}
		while(!Caching.ready){
			yield return null;
		}

		if(debug_am){
			Debug.Log("$$$$$$$$$$$$DownloadAndCacheCardData Caching Ready");
		}


		while(versionData.bundleVersion == -1){
			yield return null;
		}
		if(debug_am){
			Debug.Log(">>>>>>>>>>>>>>>Version is "+ versionData.bundleVersion);
		}

		// A timeout (-3) is reported with its own status; other negative codes report
		// "LoadFailed".
		if (versionData.bundleVersion < 0) {
			if(debug_am){
				Debug.Log("$$$$$$$$$$$$DownloadAndCacheCardData Version < 0 - LOAD FAILED!!!");
			}
			StartProgressManager.Instance.SetProgressText ("Version Load failed");


			if (versionData.bundleVersion == -3) {
				if(debug_am){
					Debug.Log("$$$$$$$$$$$$DownloadAndCacheCardData version load timed out");
				}
				SetBundlesLoadsComplete ("Version TimedOut");
			} else {
				SetBundlesLoadsComplete ("LoadFailed");
			}
			yield break;
		} else {

			StartProgressManager.Instance.SetProgressText ("Loading Data");

			if(debug_am){
				Debug.Log("$$$$$$$$$$$$DownloadAndCacheCardData Version LoadFromCacheOrDownload!!!" +cardBundleURL + randomNumberString + " vers "+versionData.bundleVersion);
			}


			// timeElapsed starts at zero and is refreshed each frame, capping the download at 10
			// seconds.
			bundleCheckTimeOut = Time.realtimeSinceStartup;
			timeElapsed = Time.realtimeSinceStartup - bundleCheckTimeOut;
			using (WWW www = new WWW (cardBundleURL + randomNumberString)) {
				while (!www.isDone && (timeElapsed) < 10.0f) {
					timeElapsed = Time.realtimeSinceStartup - bundleCheckTimeOut;
					yield return null;
				}

				if (timeElapsed >= 10.0f) {
					SetBundlesLoadsComplete ("Bundles TimedOut");
					yield break;
				}

				if (!string.IsNullOrEmpty (www.error)) {
					if(debug_am){
						Debug.Log("$$$$$$$$$$$$DownloadAndCacheCardData www Error" + www.error);
					}
					StartProgressManager.Instance.SetProgressText ("Load Data Failed");
					SetBundlesLoadsComplete ("LoadError:" + www.error);
					versionData.introTextBody = string.Empty;
				} else {
					StartProgressManager.Instance.SetProgressText ("Load Data OK");
					if (debug_am) {
						Debug.Log ("$$$$$$$$$$$$DownloadAndCacheCardData www Succeeds downloaded " + www.bytesDownloaded + " bytes");
					}
					// Overwrites the saved file, which SetBundlesLoadsComplete loads synchronously
					// before the check below.
					File.WriteAllBytes (bundleSaveFilename, www.bytes);

					SetBundlesLoadsComplete ("LoadOK");

				}
			}
			
			// The new version is stored only when the file became a bundle, so a failed download
			// or load keeps the old version and the next launch retries.
			if (cardBundle != null && bundleLoadsComplete == "LoadOK") {
				SetBundleVersion (versionData.bundleVersion);
				if(debug_am){
					Debug.Log ("*>*>*>*>*>*>*>*SUCCESSFULLY LOADED BUNDLES");
				}
			} else {
				if(debug_am){
					Debug.Log (":(:(:(:(:(:(:( FAILED TO LOAD BUNDLES");
				}
			}
		
	
		}
	}

	string bundleSaveFilename = string.Empty;
	void LoadLocalAssetBundle(){
		cardBundle =  AssetBundle.LoadFromFile (bundleSaveFilename);
	}

	public void DownloadAssetBundles()
	{
	}

	public void DownloadAssetBundle(string bundleName)
	{

	}




}
