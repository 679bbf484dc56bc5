using UnityEngine;

/// <summary>
/// Lets an animation event play a named sound, since animation events can only call a method on the
/// object by name.
/// </summary>
public class PlayAudioAnimEvent : MonoBehaviour
{
    // Work around Unity Animation API not supporting delegates
    public void PlayAudio(string audio)
    {
        AudioManager.ForcePlay(audio);
    }
}
