using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One shared hint panel with a title and body; closing it can open the topic select panel once.
/// </summary>
public class HintManager : Singleton<HintManager>
{
    public GameObject hintPanel;
    public Text textTitle;
    public Text textBody;
    public bool showTopicSelectOnClose = false;

    public void ShowHint(string body, string title, bool show)
    {
        if (textTitle)
        {
            textTitle.text = title;
        }
        if (textBody)
        {
            textBody.text = body;
        }
        hintPanel.SetActive(show);
    }

    public void HideHint()
    {
        hintPanel.SetActive(false);
        if (showTopicSelectOnClose)
        {
            showTopicSelectOnClose = false;
            Singleton<TopicManager>.Instance.ShowSelectTopicPanel(true);
        }
    }
}
