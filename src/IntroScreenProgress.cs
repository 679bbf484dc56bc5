/*
 * Shows a progress message in a UI Text with an animated trailing run of dots. SetProgressText
 * stores the message and clears the dots. Update grows the dots on a timer and writes the combined
 * string to the Text only when it differs from what was last written.
 */
using UnityEngine;

public class IntroScreenProgress : Singleton<IntroScreenProgress> {
    //___    _   ___  ___  _____ ___  ___     ___ _____ _  _ _____
    //|  /\  | \ |   /   |    |   |  |  \    |__    |   | \ |   |
    //| /  \ |  \|  /__  |    |   |  |_ /    |      |   |  \|   |
    //Component References
    public UnityEngine.UI.Text progressTextUI;
    //___    _   ____   _   _  _  ___  ___   __  ___  _  _____ ___  _  _____  
    //|  \  /_\ | ===  /   \| |\|   /  |=== /__|   /  | |   |  |== /_\_   | 
    //|__/ /   \|___  \___/| | |  /__ |___/    \___/| |_|   |  |== /   \__| 
    string progressText = string.Empty;
    string previousProgressText = string.Empty;
    string progressSuffix = string.Empty;
    public float suffixUpdate = 0.2f; //Time between suffix updates
    float suffixTimer = 0f;

    void Start() {
    }

    private void UpdateProgressSuffix() {
        suffixTimer += Time.deltaTime;
        // With the default 0.2 seconds the suffix cycles through '', '.', '..', '...' and back to
        // '', so one full cycle takes 0.8 seconds. Resetting the timer to zero drops any overshoot
        // past the interval.
        if (suffixTimer >= suffixUpdate) {
            suffixTimer = 0f;
            // One more dot each update, back to none after three.
            progressSuffix = progressSuffix.Length >= 3 ? string.Empty : progressSuffix + ".";
        }
    }

    private void Update() {
        UpdateProgressSuffix();
        string fullText = progressText + progressSuffix;
        if (fullText != previousProgressText) {
            if (progressTextUI != null) {
                previousProgressText = fullText;
                progressTextUI.text = fullText;
            }
        }
    }

    public void SetProgressText(string _newText) {
        progressSuffix = string.Empty;
        progressText = _newText;
    }
}
