/*
 * Saves a screenshot on Space, named from the active answer with ~, spaces and dots removed, plus
 * screen size, scale and counter; answer "A. B" at 1920x1080, scale 2, index 0 gives
 * AB_1920x1080_x2_0.png.
 */
using UnityEngine;

public class SimpleScreenGrab : MonoBehaviour
{
	public int 		index;
	public string	savePath = @"c:\users\someuser\pictures\newscreengrabs\";
	public 			int screenScale = 2;
	
	void Update ()
	{
	
		if (Input.GetKeyDown(KeyCode.Space))
		{
			DoScreenGrab();
		}
	}

	void DoScreenGrab()
	{
		QuestionData		qd = QuestionManager.Instance.GetActiveQuestionData();

		string title = qd.answer;

		title = title.Replace("~", string.Empty);
		title = title.Replace(" ", string.Empty);
		title = title.Replace(".", string.Empty);

		title = title + "_" + Screen.width + "x" + Screen.height +  "_x"+ screenScale + "_" + index + ".png";
		title = savePath + title;

        // screenScale is the supersize factor, so the image is that multiple of the screen
        // resolution.
        Application.CaptureScreenshot(title, screenScale);

		index++;
	}
}
