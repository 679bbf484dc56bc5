using System.Collections.Generic;
using UnityEngine;

public class Cutscene_Audio : MonoBehaviour
{
    public List<string> audioList = new List<string>();

    /// <summary>
    /// Out-of-range indices are ignored.
    /// </summary>
    void Play(int index)
    {
        if (index < audioList.Count)
        {
            // NB: Apparently empty strings will cause 
            // audio bugs later on , so only try to play
            // a sound if the string contains something
            if (audioList[index] != string.Empty)
            {
                AudioManager.Play(audioList[index]);
            }
        }
    }

    /// <summary>
    /// Argument-free wrappers for slots 0 to 10. Entries past index 10 can't be reached through
    /// them.
    /// </summary>
    public void Play_0() { Play(0); }
    public void Play_1() { Play(1); }
    public void Play_2() { Play(2); }
    public void Play_3() { Play(3); }
    public void Play_4() { Play(4); }
    public void Play_5() { Play(5); }
    public void Play_6() { Play(6); }
    public void Play_7() { Play(7); }
    public void Play_8() { Play(8); }
    public void Play_9() { Play(9); }
    public void Play_10() { Play(10); }

}
