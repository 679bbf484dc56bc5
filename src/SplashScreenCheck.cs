using UnityEngine;
using System.Collections;

/// <summary>
/// Samples one pixel each frame end until the screen turns dark, then marks the splash as done with
/// state 3.
/// </summary>
public class SplashScreenCheck : MonoBehaviour 
{
		Texture2D tex;

		int width;
		Rect rect;
     
		// Use this for initialization
		void Start ()
		{
				tex = new Texture2D (1, 1, TextureFormat.RGB24, false);
			
				StartCoroutine (ReadPixelsFromScreen ());
			
				//1 pixel at half screen width
				width = (Screen.width);
				// Reads one pixel at the horizontal centre on the bottom row, since ReadPixels
				// rect origin is the bottom-left.
				rect = new Rect (width / 2, 0, 1, 1);
		}

		IEnumerator ReadPixelsFromScreen ()
		{
				//need to wait for the end of the
				//frame before we gather pixel
				//values
				yield return new WaitForEndOfFrame ();
			
				//grab 1 pixel from the horizontal
				//center of the screen
				tex.ReadPixels (rect, 0, 0);
				// Apply is not needed for GetPixel to see the read pixel, but keeps the texture in
				// step with it.
				tex.Apply ();
			
				//get the color of that pixel
				Color pixelColor = tex.GetPixel (0, 0);

				//If pixel is dark...
				if (pixelColor.r + pixelColor.g + pixelColor.b < 2)
						Singleton<WaitForSplashComplete>.Instance.splashComplete = 3;
				else
						StartCoroutine (ReadPixelsFromScreen ());
		}
}
