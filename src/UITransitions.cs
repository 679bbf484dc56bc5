/*
 * Slides a UI element between positions that depend on the current GameManager game mode. Per-mode
 * overrides come from an inspector list that is turned into a dictionary at Start; without an
 * override, the element's modeMask flags choose between an onscreen and an offscreen offset.
 * SetGameModeStatus retargets and reactivates the object when the offset changes. Update eases
 * anchoredPosition3D toward the target with SmoothDamp and, if disableOffscreen is set,
 * deactivates the object once it settles offscreen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// One per-mode override. With aspectCorrect, the position is blended between vOffset at a 9:16
/// screen and vOffset2 at 3:4.
/// </summary>
[Serializable]
public class UIModeOffset
{
	public GameManager.GameMode modeMask;
	public bool aspectCorrect;
	public Vector3 vOffset = Vector3.zero;
	public Vector2 vOffset2 = Vector3.zero;
}

public class UITransitions : MonoBehaviour
{
		[HideInInspector]
		public GameManager.GameMode modeMask;
	
		RectTransform rect;

		public List<UIModeOffset> modeOffsetOverrides = new List<UIModeOffset> ();
		/// <summary>
		/// Keys are matched on the exact mode value, unlike the bitwise test used for modeMask.
		/// </summary>
		public Dictionary<GameManager.GameMode, UIModeOffset> modeOffsetOverridesDictionary = new Dictionary<GameManager.GameMode, UIModeOffset> ();
    
		public Vector3 vOffscreenOffset;
		public Vector3 vOnscreenOffset;
    
		public bool disableOffscreen = true;
        
		public float transitionTime = 0.1f;
    
		Vector3 vTargetOffset;
		Vector3 vCurrentOffset;
        
		/// <summary>
		/// SmoothDamp's running velocity, carried from frame to frame.
		/// </summary>
		Vector3 vVelocity;

		bool targetOnscreen = true;

		public bool offIfNotAndroid = false;
		bool okAndroidCheck = true;

		const float val_9_16 = 9.0f / 16.0f;
		const float val_3_4 = 3.0f / 4.0f;

		void Start ()
		{
				rect = GetComponent<RectTransform> ();
				rect.anchoredPosition3D = vCurrentOffset;

				//Setup the override Dictionary
				foreach (UIModeOffset offset in modeOffsetOverrides) {
						// If the list has duplicate modes, the first entry wins.
						if (!modeOffsetOverridesDictionary.ContainsKey (offset.modeMask)) {
								modeOffsetOverridesDictionary.Add (offset.modeMask, offset);
						}
				}
				//Initialise the UI position for current platform/mode
				vTargetOffset = vCurrentOffset = GetUIOffsetForCurrentMode ();

				if (offIfNotAndroid) {
				}
		}

		Vector3 GetUIOffsetForCurrentMode ()
		{

				//Get the current game mode
				GameManager.GameMode targetGameMode = Singleton<GameManager>.Instance.gameMode;
		
				if (modeOffsetOverridesDictionary.ContainsKey (targetGameMode)) {
						// An overridden mode always counts as onscreen, so it never causes the
						// object to be deactivated.
						targetOnscreen = true;
						if (modeOffsetOverridesDictionary [targetGameMode].aspectCorrect) {
							// Example: 1080x1920 gives 0.5625, which maps to 0 and yields vOffset;
							// 1536x2048 gives 0.75, which maps to 1 and yields vOffset2; 1080x1620
							// gives 0.667, which maps to about 0.56. Landscape ratios clamp to 1.
							float aspect = (float)Screen.width / Screen.height;
								aspect -= val_9_16;
								aspect /= (val_3_4 - val_9_16);
								aspect = Mathf.Clamp (aspect, 0, 1); //0=default 9_16 , 1 = tablet 3_4

								return Vector3.Lerp (modeOffsetOverridesDictionary [targetGameMode].vOffset, modeOffsetOverridesDictionary [targetGameMode].vOffset2, aspect);
						} else {
								return modeOffsetOverridesDictionary [targetGameMode].vOffset;
						}
				} else {

						//test game mode against this UI object's on/off mask
						targetOnscreen = ((targetGameMode & modeMask) > 0);

						//return UI positions
						if (targetOnscreen) {
								return vOnscreenOffset;
						} else {
								return vOffscreenOffset;
						}
				}
		}

		public void SetGameModeStatus (GameManager.GameMode targetGameMode)
		{
				//target offset has changed
				if (vTargetOffset != GetUIOffsetForCurrentMode ()) {
						//re-target the transition
						vTargetOffset = GetUIOffsetForCurrentMode ();

						// The object is reactivated before moving so that Update can run the
						// slide, including a slide out to the offscreen position.
						gameObject.SetActive (true && okAndroidCheck);
				}
				if (!okAndroidCheck) {
						gameObject.SetActive (false);
				}
		}
    
		void Update ()
		{
				//handle UI transition
				if ((vTargetOffset - vCurrentOffset).sqrMagnitude < 0.01f) {
						// Within 0.1 units (0.01 squared), the position snaps to the target to cut
						// off SmoothDamp's slow tail.
						vCurrentOffset = vTargetOffset;

						// Deactivation stops Update, so the element stays parked until
						// SetGameModeStatus activates it again.
						if ((!targetOnscreen) && disableOffscreen) {
								gameObject.SetActive (false);
						}
				} else {
						// Max speed is unlimited; transitionTime is roughly how long reaching the
						// target takes.
						vCurrentOffset = Vector3.SmoothDamp (vCurrentOffset, vTargetOffset, ref vVelocity, transitionTime, Mathf.Infinity);
				}
				rect.anchoredPosition3D = vCurrentOffset;
		}
    
		/// <summary>
		/// These helpers capture the current position as the on or off offset. They look up the
		/// RectTransform themselves, so they work before Start has run.
		/// </summary>
		public void CopyCurrentPosToOnScreen ()
		{
				RectTransform rect = GetComponent<RectTransform> ();
				if (rect != null) {
						vOnscreenOffset = rect.anchoredPosition3D;
				}
		}
	
		public void CopyCurrentPosToOffScreen ()
		{
				RectTransform rect = GetComponent<RectTransform> ();
				if (rect != null) {
						vOffscreenOffset = rect.anchoredPosition3D;
				}
		}
    
}
