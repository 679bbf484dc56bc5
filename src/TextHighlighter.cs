/*
 * Fades a UI Text's alpha up and down in a repeating triangle wave while the text is not empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextHighlighter : MonoBehaviour
{
		public Text text;

		public string textString = "";
		public Color textColour = Color.white;

		private float pulseVal = 0.0f;
		public float pingpongRate = 0.5f;

		// Use this for initialization
		void Start ()
		{
				textString = text.text;
				pulseVal = 0.0f;
		}
	
		// Update is called once per frame
		void Update ()
		{
				if (text.text != "") {
						// PingPong divided by pingpongRate gives 0 to 1. With 0.5, alpha rises
						// from 0 to 1 over half a second and falls back over the next half.
						float pulseVal = Mathf.PingPong (Time.time, pingpongRate) / pingpongRate;
						textColour.a = pulseVal;
						text.color = textColour;
				} else {
						pulseVal = 0;
						textColour.a = 1;
				}

		}
}
