/*
 * Drives the start-up progress display: a progress label, a pulsing initialise text and an object
 * shown while loading. Other code sets the texts through it, and HideProgress clears everything
 * either at once or after the delay given by the last SetInitialiseText call.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartProgressManager : Singleton<StartProgressManager>
{
		public Text initialiseText;
		public Text progressText;
		public GameObject cogs;

		public TextHighlightPulse textPulse;
	
		string progressID = "";

		float keepTextDelay;

		// Update is called once per frame
		void Update ()
		{
	
		}

		public void SetProgressText (string _progressID)
		{
				// Empty strings and repeats of the current ID are ignored, so calling this every
				// frame with the same text does not rewrite the label.
				if ((progressText != null) && (progressID != _progressID) && (_progressID != "")) {
						progressID = _progressID;
						progressText.text = progressID;
				}
		}

		public void HideProgress ()
		{
				if (keepTextDelay <= 0){
					HideProgressImmediate ();
				}else{
					// Invoke finds the method by its name string, so renaming
					// HideProgressImmediate would silently stop the delayed hide.
					Invoke ("HideProgressImmediate", keepTextDelay);
				}
		}
		void HideProgressImmediate ()
		{
				ShowProgress (false);
				initialiseText.text = "";
				progressText.text = "";
		}

		public void ShowProgress (bool show = true)
		{
				if (cogs != null) {
						cogs.SetActive (show);
				}
		}

		public void SetInitialiseText (string text, float keepDelay = 0f, bool turnOffProgress = false)
		{
				if (textPulse != null) {
					textPulse.textString = text;
					// The delay is stored only when textPulse is set, and it is read later by
					// HideProgress.
					keepTextDelay = keepDelay;
					if (turnOffProgress){
						textPulse.SetNoProgress();
					}
			}
		}
}
