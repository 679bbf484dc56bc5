// Stand-in for the DarkTonic MasterAudio audio engine: there is no sound device here, so each request
// the game makes (play, stop, fade) is written to the Unity log and kept in MasterAudio.Log.
using System.Collections.Generic;
using System.Globalization;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public static readonly List<string> Log = new List<string>();

        public static void PlaySound(string sType, float volumePercentage = 1f) =>
            Write("PlaySound " + sType + " vol " + F(volumePercentage));

        public static void StopAllOfSound(string sType) => Write("StopAllOfSound " + sType);

        public static void FadeOutAllOfSound(string sType, float fadeTime) =>
            Write("FadeOutAllOfSound " + sType + " over " + F(fadeTime) + "s");

        public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime) =>
            Write("FadeSoundGroupToVolume " + sType + " to " + F(newVolume) + " over " + F(fadeTime) + "s");

        static string F(float v) => v.ToString(CultureInfo.InvariantCulture);

        static void Write(string what)
        {
            string line = "MasterAudio: " + what;
            Log.Add(line);
            UnityEngine.Debug.Log(line);
        }
    }
}
