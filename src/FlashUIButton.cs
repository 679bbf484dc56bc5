/*
 * While the button is interactable, its normal color ping-pongs between color1 and color2 on every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlashUIButton : MonoBehaviour
{
    public Button bttn;
    public Color color1 = Color.white;
    public Color color2 = Color.black;
    public float pingpongRate = 0.5f;
    public int count = 9999999;

    void Update()
    {
        if (bttn != null && bttn.interactable)
        {
            // PingPong runs from 0 up to pingpongRate and back, and dividing gives a range of 0 to
            // 1. With a rate of 0.5, one full cycle takes one second.
            float lerp = Mathf.PingPong(Time.time, pingpongRate) / pingpongRate;
            Color color = Color.Lerp(color1, color2, lerp);
            ColorBlock cb = bttn.colors;
            cb.normalColor = color;
            bttn.colors = cb;
        }
    }
}
