/*
 * Blinks a UI Text on a timer and, while doing so, appends a growing prefix of progressString to
 * the base text. SetNoProgress stops both and keeps the plain base text shown every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextHighlightPulse : MonoBehaviour {
	public Text text;
	public float pulseRate = 0.5f;
	public float pulseTimer = 0;
	public string textString = "";
	public string progressString = "";
	public int progressIndex;
	public bool flash = true;

	bool doProgress = true;

	void Start()
	{
		// Start replaces textString with the Text's current content, so a value assigned before
		// Start runs is lost.
		textString = text.text;
		doProgress = true;
	}

	void Update()
	{
		if (doProgress) {
						pulseTimer += Time.deltaTime;
						if (pulseTimer > pulseRate) {
								if (flash)
									text.enabled = !text.enabled;
								pulseTimer = 0;
								// The suffix only advances on visible ticks. With a
								// three-character progressString, progressIndex cycles 1, 2, 0,
								// giving one character, then two, then none.
								if (text.enabled && (progressString.Length > 0)) {
										progressIndex++;
										progressIndex %= progressString.Length;
										if (progressIndex > 0) {
											text.text = textString + progressString.Substring (0, progressIndex);
										} else {
												text.text = textString;
										}
								}
						}
				} else {
						text.text = textString;
				}
	}

	public void SetNoProgress(){
		doProgress = false;

	}
}
