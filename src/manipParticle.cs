/*
 * Places a particle system's particles on a 5 by 5 by 5 grid of 125 points and toggles between a
 * paused and a moving state with the right mouse button. While paused, every LateUpdate pauses the
 * system and rewrites the grid with zero velocity. On unpausing, it restarts the system and gives
 * each particle a velocity of twice its grid position.
 */
using UnityEngine;

public class ManipParticle : MonoBehaviour {
    public ParticleSystem ps;
    public bool pauseParticles = true;

    void SetParticlePositions(float speed = 0f) {
        if (ps != null) {

            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.maxParticles];
            int idx = 0;
            for (int x = 0; x < 5; x++) {
                for (int y = 0; y < 5; y++) {
                    for (int z = 0; z < 5; z++) {
                        // Example: x=0, y=3, z=4 gives position (-2, 3, 2), so the grid is centred
                        // on x and z and runs from 0 to 4 in y.
                        Vector3 v = new Vector3(x - 2.0f, y * 1.0f, z - 2.0f);
                        particles[idx].position = v;
                        particles[idx].velocity = v * speed;
                        idx++;
                    }
                }
                ps.SetParticles(particles, particles.Length);
            }
        }
    }

    void LateUpdate() {
        if (pauseParticles) {
            if (ps != null && ps.isPlaying) {
                ps.Pause();
            }
            SetParticlePositions(0);
        } else {
            if (!ps.isPlaying) {
                ps.Play();
                SetParticlePositions(2f);
            }
        }
    }

    void Update() {
        if (Input.GetMouseButtonDown(1)) {
            pauseParticles = !pauseParticles;
        }
    }
}
