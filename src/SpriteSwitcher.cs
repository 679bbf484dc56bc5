/*
 * Cycles an Image through a list of sprites, moving on one entry every switchRate seconds and
 * wrapping back to the first after the last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class SpriteSwitcher : MonoBehaviour
{
	public Image spriteDest;
	public List<Sprite> spriteList = new List<Sprite> ();
	public float switchRate = 0.75f;
	float switchTimer;
	int index = 0;

	// Use this for initialization
	void Start ()
	{
		switchTimer = switchRate;
	}

	// Update is called once per frame
	void Update ()
	{
		// The countdown runs on frame time and is reset to switchRate on each switch, so the
		// default of 0.75 changes the sprite about every 0.75 seconds.
		switchTimer -= Time.deltaTime;

		if (switchTimer <= 0) {
			// The index is incremented before use, so the first switch shows entry 1 and entry 0
			// appears only after a wrap.
			index++;
			switchTimer = switchRate;
			if (index >= spriteList.Count) {
				index = 0;
			}

			spriteDest.sprite = spriteList [index];
		}
	}
}
