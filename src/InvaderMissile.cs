/*
 * Moves the missile down at dropSpeed units per second until it reaches y = 0. It then swaps to
 * the explosion sprite, plays the optional sound, and destroys itself once more than explosionLife
 * seconds have passed.
 */
using UnityEngine;

public class InvaderMissile : MonoBehaviour
{
    public SpriteRenderer drawSprite;
    public Sprite missileSprite;
    public Sprite explosionSprite;

    public float dropSpeed = 1;
    public float explosionLife = 1;

    float explosionTimer = 0;

    public bool exploded = false;

    public string explodeSFX = string.Empty;

    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (!exploded)
        {
            Vector3 vpos = transform.position;

            vpos.y -= dropSpeed * Time.deltaTime;
            // The position is clamped to 0, so the explosion sits exactly at ground level even
            // when a frame overshoots.
            if (vpos.y <= 0)
            {
                vpos.y = 0;
                SwitchToExplosion();
            }

            transform.position = vpos;
        }
        else
        {
            explosionTimer += Time.deltaTime;
            if (explosionTimer > explosionLife)
            {
                Destroy(gameObject);
            }
        }	
	}

    void SwitchToExplosion()
    {
        exploded = true;
        // The timer is reset at the moment of explosion, so explosionLife counts from impact, not
        // from spawn.
        explosionTimer = 0;
        drawSprite.sprite = explosionSprite;
        if (explodeSFX != string.Empty)
            DarkTonic.MasterAudio.MasterAudio.PlaySound(explodeSFX);
    }
}
