/*
 * Plays sounds through the audio library only while sound is enabled. ForcePlay checks this
 * object's own flag, read once in Awake; both Play overloads check SettingsManager's flag instead.
 */
using UnityEngine;

public class AudioManager : Singleton<AudioManager>
{

	private bool bSoundEnabled = true;
	public static bool debugAudio = false;

	void Awake ()
	{
		if (PlayerPrefs.HasKey ("Sound")) { 
			// A stored 1 enables sound and any other value disables it; with no key, sound stays
			// on.
			bSoundEnabled = PlayerPrefs.GetInt ("Sound") == 1 ? true : false;
		}
	}

	public static void ForcePlay (string soundString)
	{
		if (Instance.bSoundEnabled) {
			DarkTonic.MasterAudio.MasterAudio.PlaySound (soundString, 1f);
			if(debugAudio){
				Debug.Log ("AUDIOMANAGER ForcePlay " + soundString);
			}

		}
	}

	public static void Play (string soundString)
	{
		if (SettingsManager.Instance.bSoundEnabled) {
			DarkTonic.MasterAudio.MasterAudio.PlaySound (soundString, 1f);
			if(debugAudio){
				Debug.Log ("AUDIOMANAGER Play " + soundString);
			}
		}
	}

	public static void Play (string soundString, float volume)
	{
		if (SettingsManager.Instance.bSoundEnabled) {
			DarkTonic.MasterAudio.MasterAudio.PlaySound (soundString, volume);
			if(debugAudio){
				Debug.Log ("AUDIOMANAGER Play " + soundString +" @ VOL" + volume);
			}
		}
	}

}
