/*
 * Cycles through modelList with one model active at a time. It advances every switchRate seconds
 * and also whenever switchFrame is toggled. Manual advances also play the sound listed for the new
 * index.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelSwitcher : MonoBehaviour
{
    private int index = 0;
    public List<GameObject> modelList = new List<GameObject>();
    public float switchRate = 1;

    float switchTimer = 0;
    public bool switchFrame = false;
    bool switchFramePrevious = false;

    public List<string> manualSwitchSFX = new List<string>();

    void Start ()
    {
        switchTimer = 0;	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // With a switchRate of 0 or less, the timer never goes below it, so there is no automatic
        // switching. On a switch the timer resets to 0 and drops any leftover time.
        if (switchTimer < switchRate)
        {
            switchTimer += Time.deltaTime;
            if (switchTimer >= switchRate)
            {
                switchTimer = 0;
                NextFrame();
            }
        }

        // Any change of switchFrame, in either direction, counts as one manual step.
        if (switchFrame != switchFramePrevious)
        {
            switchFramePrevious = switchFrame;
            NextFrame(true);
        }
	}

    public void NextFrame(bool bManual = false)
    {
        // index starts at 0, so the first switch activates element 1. With a single model, the
        // index stays at 0.
        index++;
        if (index >= modelList.Count)
            index = 0;

        // The sound is picked by the new index. An index with no entry or an empty string plays
        // nothing.
        if (bManual && manualSwitchSFX.Count > index && manualSwitchSFX[index]!=string.Empty)
            DarkTonic.MasterAudio.MasterAudio.PlaySound(manualSwitchSFX[index]);

        for (int uu = 0; uu < modelList.Count; uu++)
        {
            modelList[uu].SetActive(uu == index);
        }
    }
}
