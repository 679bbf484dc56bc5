/*
 * Shows a smoothed frame time and FPS figure in a UI text on every frame.
 */
using UnityEngine;
using UnityEngine.UI;


public class DisplayFPS : MonoBehaviour
{
    public Text uiTextBox;
    float deltaTime = 0.0f;

    void Update()
    {
        // This is an exponential moving average that moves 10% toward the latest frame time. For
        // example, an average of 0.020 and a frame of 0.030 give 0.021.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float ms = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0}ms ({1:0.} fps)", ms, fps);

        uiTextBox.text = text;
    }
}
