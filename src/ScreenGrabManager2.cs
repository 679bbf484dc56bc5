/*
 * Captures the view camera to PNG and shares it like ScreenGrabManager, with changes for taking a
 * series of images. Each victory request can turn a character to a stepped yaw and names the file
 * after the active answer and that angle, so repeated requests give a turntable series. Help
 * requests always write one fixed file name. The capture runs on the second LateUpdate after a
 * request, this object stays active, and sharing is forwarded to ScreenGrabManager.Share.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;

public class ScreenGrabManager2 : MonoBehaviour
{
    public bool testScreenShot;
    public Text guessyText;
	public Text					titleText;
	public Text					answerPatternText;
	public Canvas 				canvas;
	public CluePanel 			answerPanel;
	public Camera				viewCamera;
	private bool				saveScreenShot = false;

	public List<CluePanel>		cluePanelList = new List<CluePanel>();
	public List<Image>			cluePanelIcons = new List<Image>();
	public List<Text>			cluePanelText = new List<Text>();
	public List<Transform>		clueCameraPosition = new List<Transform>();
	public int					clueRevealedCount = 3;
    /// <summary>
    /// -1 is idle. Requests set 2, so the first LateUpdate takes it to 1 and the second takes it to
    /// 0 and captures.
    /// </summary>
    private int                 saveScreenShotDelay = -1;
    public string               savePath = string.Empty;
    public float                screenScale = 1.0f;

    public bool                 shareAskForHelp = true;

    public GameObject character;
    /// <summary>
    /// Lower end of the sweep; the upper end is its negation, so -45 sweeps from -45 up to 45.
    /// </summary>
    public float anglemin = -45.0f;
    public float increment = 5.0f; //How many degrees should the character turn each screenshot?
    /// <summary>
    /// The yaw for the next victory capture; the filename and the rotation use it before it is
    /// stepped.
    /// </summary>
    public float anglecurrent = -45.0f; //Angle we're currently at.
    /// <summary>
    /// The answer text with newlines replaced, recomputed on each victory request.
    /// </summary>
    public string prefix = string.Empty;

    void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.G))
		{
            SaveScreenShot();
		}

        int cameraIndex = Mathf.Clamp(clueRevealedCount - 1, 0, clueCameraPosition.Count);

		viewCamera.transform.position = clueCameraPosition[cameraIndex].position;
		viewCamera.transform.rotation = clueCameraPosition[cameraIndex].rotation;
    }

    void LateUpdate()
    {

        if (saveScreenShot)
		{
			saveScreenShotDelay--;

			if (saveScreenShotDelay == 0)
			{
                Texture2D tex = TakeScreenShot();

                byte[] bytes = tex.EncodeToPNG ();
				Object.Destroy (tex);

				File.WriteAllBytes (savePath, bytes);

				// The object stays active, so further key presses or requests work without
				// reactivation.
				saveScreenShot = false;
				saveScreenShotDelay = -1;

                ShareScreenshotWithText("Hello");
			}
		}
    }

    /// <summary>
    /// Example: prefix "AB\nCD" becomes "AB_CD"; angle 10 gives AB_CD10.png, and angle 2.5 gives
    /// AB_CD2_5.png. The character is then turned to that angle, and the angle steps by increment,
    /// jumping back to anglemin once it passes -anglemin. So -45 with step 5 visits 19 angles per
    /// sweep. Without a character the angle never advances, so every request reuses the same name.
    /// </summary>
    public void SaveScreenShot_ShareVictory()
    {
        prefix = QuestionManager.Instance.AnswerText();

        // replace newlines
        prefix = prefix.Replace('\n', '_');

        string        filename = prefix + anglecurrent;

        // Dots are replaced after the angle is appended, so a fractional angle's decimal point
        // becomes an underscore.
        filename = filename.Replace('.', '_');

        filename += ".png";

        // Angles of 0 or below use a _b marker with the absolute value instead of a minus sign;
        // -45 gives AB_CD_b45.png.
        if (anglecurrent <= 0)
        {
            filename = prefix + "_b" + Mathf.Abs(anglecurrent) + ".png";
        }

        if (character)
        {
            character.transform.rotation = Quaternion.Euler(0, anglecurrent, 0);

            anglecurrent += increment;

            if (anglecurrent > -anglemin)
            {
                        anglecurrent = anglemin; //Reset
            }

        }

        shareAskForHelp = false;

        // A name that already exists is overwritten by WriteAllBytes.
        savePath = Application.persistentDataPath + "/" + filename;

        saveScreenShot = true;
        saveScreenShotDelay = 2;
        UpdateCluePanelsShare();
    }

    /// <summary>
    /// Every help request writes to the same fixed file name, replacing the previous image.
    /// </summary>
    public void SaveScreenShot()
	{
        shareAskForHelp = true;

        string filename = "GuessyStars.png";

        savePath = Application.persistentDataPath + "/" + filename;

        // Need to wait a few frames before saving screenshot!!!!
        saveScreenShot = true;
		saveScreenShotDelay = 2;
		UpdateCluePanels();
    }

	/// <summary>
	/// Same off-screen render of viewCamera at screenScale as the other manager; the caller
	/// destroys the returned texture.
	/// </summary>
	private Texture2D TakeScreenShot()
	{
        int             resWidth = (int)(Screen.width * screenScale);
        int             resHeight = (int)(Screen.height * screenScale);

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
	/// Victory layout: captions changed and all panels hidden only when a question is active, count
	/// zeroed regardless, so the camera takes the first pose.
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
	/// Help layout: shows only revealed clues among the first three and counts them to choose the
	/// camera pose.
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

    /// <summary>
    /// Instance wrapper that passes all arguments to the static Android share in ScreenGrabManager.
    /// </summary>
    public void Share(string shareText, string imagePath, string url, string subject = "")
    {
        ScreenGrabManager.Share(shareText, imagePath, url, subject);
    }
}
