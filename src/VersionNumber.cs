/*
 * Shows a version label built from two inspector strings and the bundle version held by
 * AssetManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionNumber : MonoBehaviour {

	public Text versionText;

	public string versionString = "UNSET";
	public string bundleIdentifier = "UNSET";
	
	// Use this for initialization
	void Start () {
		if (versionText != null) {
			if(Singleton<AssetManager>.Instance.versionData.bundleVersion > 0){
					versionText.text = "Version: " + versionString + "_"+bundleIdentifier+"_" + Singleton<AssetManager>.Instance.versionData.bundleVersion;
				}else{
						// Bundle versions that are not positive are shown negated with an x
						// prefix: -3 displays as _x3, and 0 displays as _x0.
						versionText.text = "Version: " + versionString + "_"+bundleIdentifier+"_x" + (-Singleton<AssetManager>.Instance.versionData.bundleVersion);
				}
						
		}
	}
}
