/*
 * Captures the view camera into a PNG in the persistent data folder and hands it to an Android
 * share chooser. A public request method picks the file path, starts a frame countdown and
 * rearranges the clue UI. LateUpdate then counts down, renders the camera into a texture and
 * writes the file. It deactivates this object and opens the share sheet, with text chosen by
 * shareAskForHelp. Update repositions the camera every frame from clueRevealedCount, so the count
 * left by the UI setup decides the framing. Files rotate through ten numbered names, all of which
 * Start removes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;

public class ScreenGrabManager : MonoBehaviour
{
    public bool                 testScreenShot;
    public Text                 guessyText;
	public Text					titleText;
	public Text					answerPatternText;
	public Canvas 				canvas;
	public CluePanel 			answerPanel;
	public Camera				viewCamera;
	/// <summary>
	/// Set by the two request methods and cleared in LateUpdate after the file is written; while it
	/// is true, LateUpdate counts saveScreenShotDelay down.
	/// </summary>
	private bool				saveScreenShot = false;

	public List<CluePanel>		cluePanelList = new List<CluePanel>();
	public List<Image>			cluePanelIcons = new List<Image>();
	public List<Text>			cluePanelText = new List<Text>();
	public List<Transform>		clueCameraPosition = new List<Transform>();
	/// <summary>
	/// Picks the camera pose: Update uses element clueRevealedCount - 1, clamped at 0, so a count
	/// of 0 still uses element 0. The panel setup methods recount it before each capture.
	/// </summary>
	public int					clueRevealedCount = 3;
    /// <summary>
    /// -1 means idle. A request sets 1, so the first LateUpdate after the request takes it to 0 and
    /// captures, rather than capturing inside the request call.
    /// </summary>
    private int                 saveScreenShotDelay = -1;
    public string               savePath = string.Empty;
    /// <summary>
    /// Position in the ten-name rotation used by DeleteOldImageGetNewPath; the number in the file
    /// name is index + 1.
    /// </summary>
    private int                 index = 0;
    public float                screenScale = 1.0f;

    public bool                 shareAskForHelp = true;

    void Start ()
	{
		// Try to clear all old images in our folder...
		for (int cnt = 0; cnt < 10; cnt++)
		{
			string imagePath = Application.persistentDataPath + "/GuessyStars" + (cnt + 1).ToString() + ".png";

			if (File.Exists(imagePath))
			{
				File.Delete(imagePath);
			}
		}

		// A separate fbScreen.png in the same folder is removed as well.
		string  fbImagePath = Application.persistentDataPath + "/fbScreen.png";

		if (File.Exists(fbImagePath))
		{
			File.Delete(fbImagePath);
		}
	}

	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.G))
		{
			SaveScreenShot();
		}

		// Reapplied every frame so the camera stays on the pose for the current clue count. For
		// example, 2 revealed clues give index 1, and 0 revealed gives -1, clamped to 0.
		int cameraIndex = Mathf.Clamp(clueRevealedCount - 1, 0, clueCameraPosition.Count);

		viewCamera.transform.position = clueCameraPosition[cameraIndex].position;
		viewCamera.transform.rotation = clueCameraPosition[cameraIndex].rotation;
	}

    void LateUpdate()
    {

        if (saveScreenShot)
		{
			// With a start value of 1, this first decrement reaches 0 at once; a larger start
			// value would wait that many LateUpdates minus one.
			saveScreenShotDelay--;

			if (saveScreenShotDelay == 0)
			{
				Texture2D tex = TakeScreenShot();

				byte[] bytes = tex.EncodeToPNG ();
				// The texture is only needed for the PNG bytes, so it is destroyed right after
				// encoding.
				Object.Destroy (tex);

				File.WriteAllBytes (savePath, bytes);

				// Deactivating the object stops Update and LateUpdate here until something
				// reactivates it; the share call below still runs because it is in the same
				// method.
				gameObject.SetActive(false);

                saveScreenShot = false;
                // Back to idle so a later request starts a fresh countdown.
                saveScreenShotDelay = -1;

                // The string passed here does not decide the message; ShareScreenshotWithText
                // picks it from shareAskForHelp.
                ShareScreenshotWithText("Hello");
			}
        }
    }

    /// <summary>
    /// Deletes the file at the current slot, advances index (wrapping after 9) and returns the path
    /// for the new slot. Example: index 0 deletes GuessyStars1.png, sets index 1 and returns
    /// GuessyStars2.png; index 9 deletes GuessyStars10.png, wraps to 0 and returns
    /// GuessyStars1.png.
    /// </summary>
    private string DeleteOldImageGetNewPath()
    {
        string imagePath = Application.persistentDataPath + "/GuessyStars" + (index + 1).ToString() + ".png";

        if (File.Exists(imagePath))
        {
            File.Delete(imagePath);
        }

        index++;

        if (index > 9)
        {
            index = 0;
        }

        imagePath = Application.persistentDataPath + "/GuessyStars" + (index + 1).ToString() + ".png";

        return imagePath;
    }

    /// <summary>
    /// Marks the share as a victory message, takes the next rotation path, starts a one-frame
    /// countdown and hides the clue UI, which leaves the camera on the zero-clue pose.
    /// </summary>
    public void SaveScreenShot_ShareVictory()
	{
        shareAskForHelp = false;

        savePath = DeleteOldImageGetNewPath();
     
		saveScreenShot = true;
		saveScreenShotDelay = 1;
		UpdateCluePanelsShare();
    }       

	/// <summary>
	/// Marks the share as a help request, shows the question, answer pattern and revealed clues,
	/// then captures on the next LateUpdate.
	/// </summary>
	public void SaveScreenShot()
	{

        shareAskForHelp = true;
        savePath = DeleteOldImageGetNewPath();
     
		// Need to wait a few frames before saving screenshot!!!!
		saveScreenShot = true;
		saveScreenShotDelay = 1;
		UpdateCluePanels();
    }

	/// <summary>
	/// Renders only viewCamera into an off-screen target scaled by screenScale; for example,
	/// 1080x1920 at 0.5 gives 540x960. It copies the result into an RGB24 texture that the caller
	/// must destroy. ReadPixels reads from RenderTexture.active, so that is set before the read.
	/// Both the camera target and the active texture are cleared afterwards so normal on-screen
	/// rendering resumes.
	/// </summary>
	private Texture2D TakeScreenShot()
	{
		int 			resWidth = (int)(Screen.width * screenScale);
		int 			resHeight = (int)(Screen.height * screenScale);

		RenderTexture 	rt = new RenderTexture (resWidth, resHeight, 24);

		viewCamera.targetTexture = rt;
		viewCamera.Render ();

		RenderTexture.active = rt;

		Texture2D 		screenShot = new Texture2D (resWidth, resHeight, TextureFormat.RGB24, false);

		screenShot.ReadPixels (new Rect (0, 0, resWidth, resHeight), 0, 0);
		screenShot.Apply ();

		viewCamera.targetTexture = null;
		RenderTexture.active = null;

		return screenShot;
		
	}

	/// <summary>
	/// Sets the victory captions and hides the three clue panels and the answer panel, but only
	/// when a question is active. clueRevealedCount is zeroed either way, so the camera uses the
	/// first pose.
	/// </summary>
	private void UpdateCluePanelsShare()
	{
		QuestionData 		qd = QuestionManager.Instance.GetActiveQuestionData();

		clueRevealedCount = 0;

		if (qd != null)
		{
			if (guessyText)
			{
				guessyText.text = "why not join me playing...";
			}

			if (titleText != null)
			{
				titleText.text = "I guessed right....can you?";
			}

			if (answerPatternText != null)
			{
				answerPatternText.text = string.Empty;
			}
				
			// Indexes 0 to 2 directly, so cluePanelList needs at least three entries.
			for (int cnt = 0; cnt < 3; cnt++)
			{
				cluePanelList[cnt].gameObject.SetActive(false);
			}

			// hide clue panel
			if (answerPanel)
			{
				answerPanel.gameObject.SetActive(false);	
			}

		}

		int cameraIndex = Mathf.Clamp(clueRevealedCount - 1, 0, clueCameraPosition.Count);

		viewCamera.transform.position = clueCameraPosition[cameraIndex].position;
		viewCamera.transform.rotation = clueCameraPosition[cameraIndex].rotation;

	}

	/// <summary>
	/// Fills the first three clue panels from the active question and shows only those the player
	/// has revealed, counting them into clueRevealedCount. The count picks the camera pose: with
	/// clues 0 and 2 revealed, the count is 2 and the pose index is 1.
	/// </summary>
	private void UpdateCluePanels()
	{
		// make sure answer panel is visible
		if (answerPanel)
		{
			answerPanel.gameObject.SetActive(true);	
		}

		if (guessyText)
		{
			guessyText.text = "Help me identify\nthis famous face.";
		}
		
		QuestionData qd = QuestionManager.Instance.GetActiveQuestionData();

		clueRevealedCount = 0;

		if (qd != null)
		{
			if (titleText != null)
			{
				titleText.text = qd.question;
			}

			if (answerPatternText != null)
			{
				answerPatternText.text = QuestionManager.Instance.GetActiveTextPattern();
			}
				
			for (int cnt = 0; cnt < 3; cnt++)
			{
				cluePanelList[cnt].SetClue(qd.clueList[cnt]);

				bool 		revealed = QuestionManager.Instance.GetActiveQuestionClueRevealed(cnt);

				cluePanelList[cnt].InitPanel(revealed);

                // remove flag from panel if using blank
                cluePanelList[cnt].HideFlagImageBasedOnBlankStatus();
				cluePanelList[cnt].gameObject.SetActive(revealed);

				if (revealed)
				{
					clueRevealedCount++;
				}
			}

		}

		int cameraIndex = Mathf.Clamp(clueRevealedCount - 1, 0, clueCameraPosition.Count);

		viewCamera.transform.position = clueCameraPosition[cameraIndex].position;
		viewCamera.transform.rotation = clueCameraPosition[cameraIndex].rotation;
	}

    /// <summary>
    /// Picks the share message and chooser title by which request started the capture, then unlocks
    /// the AskedForHelp achievement in both cases.
    /// </summary>
    public void ShareScreenshotWithText(string text)
    {
        if (shareAskForHelp)
        {
            Share("Help me identify this star in Guessy Stars...#GuessyStars @GuessyStars", savePath, "www.studio.example", "Ask for help via");
        }
        else
        {
            Share("I guessed this star in Guessy Stars. Can you? #GuessyStars @GuessyStars", savePath, "www.studio.example", "Tell your friends via");
        }

        AchievementManager.Instance.UnlockAchievement("AskedForHelp");

    }

    public static void Share(string shareText, string imagePath, string url, string subject = "")
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("setType", "image/png");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject);
        currentActivity.Call("startActivity", jChooser);
    }

}
