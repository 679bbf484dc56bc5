/*
 * Holds the player's sound, auto-spin, shadow and autocorrect preferences and stores them as 1/0
 * integers in PlayerPrefs. It also drives the settings panel and the cloud sign-in UI. Start loads
 * the saved values, creates any missing key with a default of on, and pushes the values to the UI
 * toggles and shadow lights. Closing the panel saves them back. Sign-in changes from CloudOnce go
 * to SaveManager and then refresh the sign-in label and achievements UI.
 */
using UnityEngine;
using System.Collections.Generic;
using Trollpants.CloudOnce;
using UnityEngine.UI;

public class SettingsManager : Singleton<SettingsManager>
{
    public GameObject			settingsPanel;

	public bool					autoSpin = true;
	public bool					bSoundEnabled = true;
	public bool					bShadowsEnabled = true;
	public bool					bAutoCorrectEnabled = true;
	/// <summary>
	/// True only during LoadSettings; each toggle handler checks it to skip the click sound.
	/// </summary>
	private bool				inLoadSettings = false;

	/// <summary>
	/// Follows the last ShowSettingsPanel argument even when no panel is assigned.
	/// </summary>
	public bool					settingsBoxActive = false;

	public float				settingsUnlockTimer = 0.0f;

	public bool					unlockDown;

	public GameObject			hiddenSettings;

	public bool					hiddenShown;

	public Toggle 				toggleAutoSpin;
	public Toggle 				toggleSound;
	public Toggle 				toggleShadows;
	public Toggle 				toggleAutocorrect;
	public Button			 	bttnAchievements;
	public Text                 signInOutText;
	public GameObject			achievementsUI;

	public List<Light>			shadowLights = new List<Light>();
	/// <summary>
	/// Private and false by default; it gates the cloud readout in Update and a log line on
	/// sign-out.
	/// </summary>
	bool						dbg_setm = false;
	public Text					cloudSaveDebugText;

	// Use this for initialization
	void Start ()
    {
		LoadSettings();
    }

    void Awake()
    {
                // Subscribed in Awake, which runs before Start loads the settings.
                Cloud.OnSignedInChanged += SignInChangedHandler;
    }

    void OnEnable()
    {
        // Refreshes the sign-in label only when the achievements button is assigned.
        if (bttnAchievements)
        {
            UpdateLogInText();
        }

    }

	void Update()
	{
		// Escape always goes through HideSettingsPanel: with a panel assigned it saves the
		// settings, and the close sound plays on every press, whether or not the panel was open.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			HideSettingsPanel();
		}

		if (dbg_setm && cloudSaveDebugText != null)
		{
			// Builds a multi-line readout of the cloud variables, the sign-in state and
			// SaveManager's local values; the player and stored user ids are prepended below.
			string		dstr = Trollpants.CloudOnce.CloudVariables.QuestionStatusCloud + "\n" +
				Trollpants.CloudOnce.CloudVariables.TokenCountCloud + "\n" + 
				Trollpants.CloudOnce.CloudVariables.RandomSeedCloud + "\n" +				
				"Signed in " + Trollpants.CloudOnce.Cloud.IsSignedIn.ToString() + "\n\n" +
				SaveManager.Instance.GetSavedAS()+ "\n" + 
				SaveManager.Instance.GetSavedTC() + "\n" +
				SaveManager.Instance.randomSeed + "\n";

			dstr = "USER:" + Trollpants.CloudOnce.Cloud.PlayerDisplayName + " " + Trollpants.CloudOnce.Cloud.PlayerID + "\n" + "SAVED USER:" + Trollpants.CloudOnce.CloudVariables.UserIDCloud + "\n" + dstr;

			cloudSaveDebugText.text = dstr;

			if (PlayerPrefs.HasKey("QuestionStatusCloud"))
			{
				dstr += "PrefsAS:" + PlayerPrefs.GetString("QuestionStatusCloud");
			}

			if (PlayerPrefs.HasKey("TokenCountCloud"))
			{
				dstr += "PrefsTC:" + PlayerPrefs.GetInt("TokenCountCloud");
			}

			if (PlayerPrefs.HasKey("RandomSeedCloud"))
			{
				dstr += "PrefsRS:" + PlayerPrefs.GetInt("RandomSeedCloud");
			}
		}
	}

    public void ResetProgress()
    {
		// Deletes all cloud storage data; the settings held in this object are not changed.
		Trollpants.CloudOnce.Cloud.Storage.DeleteAll();
	}

	public void ToggleUR(bool bValue)
	{
		RoundManager.Instance.forceUnlockedRounds = bValue;
		AudioManager.Play("KeyboardClick");
	}

	public void ToggleSpin(bool bValue)
	{
		ToggleSpin(bValue, true);
	}

	/// <summary>
	/// Acts only on a real change, so passing the current value plays no sound; during LoadSettings
	/// the sound is skipped either way.
	/// </summary>
	public void ToggleSpin(bool bValue, bool bPlaySound = true)
	{
		if (autoSpin != bValue)
		{
			autoSpin = bValue;

			if (bPlaySound && !inLoadSettings)
			{
				AudioManager.Play("KeyboardClick");
			}
		}
	}

    public void VisitWebPage()
    {
        Application.OpenURL(AssetManager.Instance.versionData.homeURL);
    }

    public void ToggleSoundEnable(bool bValue)
	{
		ToggleSoundEnable(bValue, true);
	}

	/// <summary>
	/// Unlike ToggleSpin, this always assigns and can play the click even when the value is
	/// unchanged.
	/// </summary>
	public void ToggleSoundEnable(bool bValue, bool bPlaySound = true)
	{
		bSoundEnabled = bValue;

		if (bPlaySound && !inLoadSettings)
		{
			AudioManager.Play("KeyboardClick");
		}
	}

	public void ToggleShadowEnable(bool bValue)
	{
		ToggleShadowEnable(bValue, true);
	}

	public void ToggleShadowEnable(bool bValue, bool bPlaySound = true)
	{
		bShadowsEnabled = bValue;

		if (bPlaySound && !inLoadSettings)
		{
			AudioManager.Play("KeyboardClick");
		}

		// Applies the setting to each non-null light in shadowLights: hard shadows when on, none
		// when off.
		foreach (Light lite in shadowLights)
		{
			if (lite != null)
			{
				lite.shadows = (bShadowsEnabled) ? LightShadows.Hard : LightShadows.None; 
			}
		}
	}

	public void ToggleAutoCorrectEnable(bool bValue)
	{
		ToggleAutoCorrectEnable(bValue, true);
	}

	public void ToggleAutoCorrectEnable(bool bValue, bool bPlaySound = true)
	{
		bAutoCorrectEnabled = bValue;

		if (bPlaySound && !inLoadSettings)
		{
			AudioManager.Play("KeyboardClick");
		}
	}

	public void SaveSettings()
	{
		// Stored as 1 or 0; LoadSettings treats only 1 as on, so any other stored number loads as
		// off.
		PlayerPrefs.SetInt("Sound", (bSoundEnabled) ? 1 : 0);
		PlayerPrefs.SetInt("Spin", (autoSpin) ? 1 : 0);
		PlayerPrefs.SetInt("Shadows", (bShadowsEnabled) ? 1 : 0);
		PlayerPrefs.SetInt("AutoCorrect", (bAutoCorrectEnabled) ? 1 : 0);
	}

	public void LoadSettings()
	{
		// Raised first so the handlers reached below stay silent; it is cleared only at the end.
		inLoadSettings = true;

		// A missing key is written as 1 and the setting defaults to on; on a first launch all four
		// settings load as on and their keys are created.
		if (PlayerPrefs.HasKey("Sound"))
		{
			bSoundEnabled = (PlayerPrefs.GetInt("Sound") == 1);
		}
		else
		{
			PlayerPrefs.SetInt("Sound", 1);
			bSoundEnabled = true;
		}

		if (toggleSound)
		{
			// Setting isOn raises the toggle's value-changed event when the value differs; any
			// handler reached that way sees inLoadSettings and stays silent.
			toggleSound.isOn = bSoundEnabled;	
		}

		ToggleSoundEnable(bSoundEnabled, false);

		if (PlayerPrefs.HasKey("Spin"))
		{
			autoSpin = (PlayerPrefs.GetInt("Spin") == 1);
		}
		else
		{
			PlayerPrefs.SetInt("Spin", 1);
			autoSpin = true;
		}

		if (toggleAutoSpin)
		{
			toggleAutoSpin.isOn = autoSpin;	
		}

		ToggleSpin(autoSpin, false);

		if (PlayerPrefs.HasKey("Shadows"))
		{
			bShadowsEnabled = (PlayerPrefs.GetInt("Shadows") == 1);
		}
		else
		{
			PlayerPrefs.SetInt("Shadows", 1);
			bShadowsEnabled = true;
		}

		if (toggleShadows)
		{
			toggleShadows.isOn = bShadowsEnabled;	
		}

		// Called so the loaded state also reaches the shadow lights.
		ToggleShadowEnable(bShadowsEnabled, false);

		if (PlayerPrefs.HasKey("AutoCorrect"))
		{
			bAutoCorrectEnabled = (PlayerPrefs.GetInt("AutoCorrect") == 1);
		}
		else
		{
			PlayerPrefs.SetInt("AutoCorrect", 1);
			bAutoCorrectEnabled = true;
		}

		if (toggleAutocorrect)
		{
			toggleAutocorrect.isOn = bAutoCorrectEnabled;	
		}

		ToggleAutoCorrectEnable(bAutoCorrectEnabled, false);

		inLoadSettings = false;
	}

	/// <summary>
	/// SaveManager reacts to the new sign-in state before the label and achievements UI are
	/// refreshed.
	/// </summary>
	private void SignInChangedHandler(bool signedIn)
	{
        SaveManager.Instance.Cloud_OnSignedInChanged(signedIn);

            UpdateLogInText();
        }

        public void DisplayAchievements()
    {
        Cloud.Achievements.ShowOverlay();
    }

    /// <summary>
    /// When signed in, local cloud data is deleted before signing out; otherwise sign-in starts
    /// with no completion callback.
    /// </summary>
    public void GoogleLogInOut()
    {
        if (Cloud.IsSignedIn)
        {
			if (dbg_setm)
			{
				Debug.Log("::::::::::::::::::::::::::::::::::Cloud.Storage.DeleteLocal() GoogleLogInOut");
			}

            Cloud.Storage.DeleteLocal();
            Cloud.SignOut();
        }
        else
        {
            Cloud.SignIn(true, null);
        }
    }

    /// <summary>
    /// Shows SIGN OUT and the achievements UI when signed in, and SIGN IN with that UI hidden
    /// otherwise; each target is optional.
    /// </summary>
    public void UpdateLogInText()
    {
        if (Cloud.IsSignedIn)
        {
            if (signInOutText != null)
            {
                signInOutText.text = "SIGN OUT";
            }

            if (achievementsUI != null)
            {
                achievementsUI.SetActive(true);
            }
        }
        else
        {
            if (signInOutText != null)
            {
                signInOutText.text = "SIGN IN";
            }

            if (achievementsUI != null)
            {
                achievementsUI.SetActive(false);
            }
        }
    }

    public void TestAchievement()
    {
        AchievementManager.Instance.UnlockAchievement("Round16Complete");
    }
    
    public void HideSettingsPanel()
    {
        ShowSettingsPanel(false);
        AudioManager.Play("Close");
    }

    /// <summary>
    /// Visibility changes only when settingsPanel is assigned; closing saves the settings and
    /// opening refreshes the sign-in label.
    /// </summary>
    public void ShowSettingsPanel(bool bshow = true)
    {
		settingsBoxActive = bshow;

        if (settingsPanel)
        {
            settingsPanel.SetActive(bshow);

			if (!bshow)
			{
				SaveSettings();
			}
			else
			{
				UpdateLogInText();
			}
		}
	}

	public void PointerDown()
	{
		
	}

	public void PointerUp()
	{
	}

	public void HideHidden()
	{
		hiddenShown = false;
		hiddenSettings.SetActive(false);
	}
}
