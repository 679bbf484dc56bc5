/*
 * Each button press toggles a flicker mode. While the mode is on, after a random number of frames
 * every listed particle system has its object flipped on or off and is refilled with a random
 * count of frozen, randomly coloured particles placed on a sphere of radius 2.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToggleParticleSystem : MonoBehaviour
{
    public List<ParticleSystem> particlesystems = new List<ParticleSystem>();
    bool active = false;
	int delay = 5;
   
    public void ToggleButtonPressed()
    {
        active = !active;

    }

    void Update()
    {
        if (active)
        {
			// The delay counts frames, not seconds: the first flip comes after 5 frames, then 1 to
			// 19 frames apart, because the int form of Random.Range excludes its upper bound.
			if (delay > 0) {
								delay--;
						} else {
								delay = Random.Range (1, 20);

								foreach (ParticleSystem particle in particlesystems) {
										if (particle != null) {
												bool setActive = !particle.gameObject.activeInHierarchy;
												particle.gameObject.SetActive (setActive);
												
												SetParticleSystemPosition (particle);
										}
								}
						}
        }
    }

	void SetParticleSystemPosition(ParticleSystem ps){

		if (ps != null) {
						// The upper bound is excluded here too, so 300 to 749 particles are
						// emitted.
						int maxParticles = Random.Range (300, 750);
						ps.maxParticles = maxParticles;
						ps.Emit (maxParticles);
						// Pausing right after Emit keeps the particles at the positions written
						// below instead of letting them move.
						ps.Pause (true);

						// The buffer is sized to maxParticles so GetParticles can return
						// everything emitted; count is how many entries it actually filled.
						ParticleSystem.Particle[] ptcls = new ParticleSystem.Particle[ps.maxParticles];
						int count = ps.GetParticles (ptcls);

						for (int i = 0; i < count; i++) {
								ptcls [i].position = Random.onUnitSphere * 2f;
								ptcls [i].rotation = 0;
								ptcls [i].startColor = new Color (Random.Range (0f, 1f), Random.Range (0f, 1f), Random.Range (0f, 1f));
								ptcls [i].angularVelocity = 0;
								ptcls [i].startSize = 0.1f;
						}

						ps.SetParticles (ptcls, count);
				}
		ps.Pause (true);
		ps.startSize = 0.1f;
	}

}
