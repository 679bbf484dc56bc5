/*
 * Keeps one prompt panel and the three callbacks set by the latest ShowPromptBox. DoYesAction and
 * DoNoAction run the stored callbacks, and Escape runs the back callback on every press while one
 * is set. None of these hides the panel itself.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class PromptBoxManager : Singleton<PromptBoxManager>
{
    public GameObject promptBoxObject;
    public Text textTitle;    
    public Text textMainBody;
    Action yesAction;
    Action noAction;
    Action backAction;
    public bool promptBoxActive = false;

    public void HidePromptBox()
    {
        AudioManager.Play("Close");
        promptBoxObject.SetActive(false);
        promptBoxActive = false;
        // Only the back callback is cleared, so Escape stops acting after hiding, while yes and no
        // keep their callbacks until the next show.
        backAction = null;
    }

    public void ShowPromptBox(string title, string main, Action _yesAction, Action _noAction, Action _backAction)
    {
        promptBoxActive = true;
        promptBoxObject.SetActive(true);
        if (textTitle)
        {
            textTitle.text = title;
        }
        if (textMainBody)
        {
            textMainBody.text = main;
        }

        yesAction = _yesAction;
        noAction = _noAction;
        backAction = _backAction;
    }

    public void DoYesAction()
    {
        if (yesAction != null)
        {
            yesAction();
        }
    }

    public void DoNoAction()
    {
        if (noAction != null)
        {
            noAction();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (backAction != null)
            {
                backAction();
            }
        }
    }
}
