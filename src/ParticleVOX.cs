/*
 * LoadVoxels reads every model through ReadModel, which parses the Magica data with
 * ProcessPalettes.FromMagica and turns each voxel into a particle. The people's models are laid
 * out along x by their widths, and their green markers are averaged into vCentrePos. The clue
 * props are then moved so that their own green markers land on that centre. SetParticles writes
 * each list into a paused system, shifted so that the centre sits at the system's origin.
 * ExplodeMe gives each particle an outward velocity, and while exploding is set, Update steps
 * every particle by hand through EditParticles.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Shows a question's voxel models as particles: the models of voxList placed left to right in
/// mainSystem and the clue prop of voxListClue in clueSystem, relative to the green centre marker.
/// </summary>
public class ParticleVOX : MonoBehaviour
{
    public ParticleSystem mainSystem;
    public ParticleSystem clueSystem;
    public float scale = 1f;
    public float explodeSpeed = 20f;

    public Vector3 vCentrePos = Vector3.zero;       // green marker, in model space
    public Vector3 vViewClueFrom = Vector3.zero;    // magenta marker of the prop, zero without one

    bool exploding;

    /// <summary>
    /// Each channel asked for must be above 0.99 and each other channel below 0.01. So (false,
    /// true, false) matches only near-pure green (0,1,0), and a colour such as (0.1,1,0) is not a
    /// marker.
    /// </summary>
    static bool IsColor(Color c, bool r, bool g, bool b)
    {
        return (r ? c.r > 0.99f : c.r < 0.01f) && (g ? c.g > 0.99f : c.g < 0.01f) && (b ? c.b > 0.99f : c.b < 0.01f);
    }

    /// <summary>
    /// Reads one model; returns its particles at model positions and sets the marker positions
    /// found (green centre, magenta view point).
    /// </summary>
    List<ParticleSystem.Particle> ReadModel(string voxName, Vector3 offset, ref Vector3 centre, ref Vector3 magenta, out float width)
    {
        List<ParticleSystem.Particle> particles = new List<ParticleSystem.Particle>();
        width = 0;
        // A missing asset, or one that is not a TextAsset, gives an empty list and width 0 and
        // leaves the markers untouched. The next model then starts at the same x.
        TextAsset voxAsset = Resources.Load(voxName) as TextAsset;
        if (voxAsset == null)
        {
            Debug.LogError("Missing voxel model " + voxName);
            return particles;
        }
        List<Color> colorList = new List<Color>();
        // FromMagica fills colorList with the palette. Null data gives the same empty result, but
        // without a log.
        ProcessPalettes.MagicaVoxelData[] data = ProcessPalettes.FromMagica(new BinaryReader(new MemoryStream(voxAsset.bytes)), ref colorList);
        if (data == null)
        {
            return particles;
        }
        Vector3 half = new Vector3(scale * 0.5f, scale * 0.5f, scale * 0.5f);
        foreach (ProcessPalettes.MagicaVoxelData v in data)
        {
            // Magica is Z-up, Unity Y-up.
            Vector3 pos = offset + new Vector3(v.x, v.z, v.y) * scale;
            // Voxel colour indices are taken as 1-based, so index 1 reads colorList[0].
            Color col = colorList[v.color - 1];
            // The width is counted in voxels as the largest x plus 1, and marker voxels count too;
            // for example, voxels at x 0 to 9 give 10. The caller scales it.
            width = Mathf.Max(width, v.x + 1);
            if (IsColor(col, false, true, false))
            {
                // Marker voxels are not drawn. If a model has several green voxels, the last one
                // read wins.
                centre = pos;
                continue;
            }
            if (IsColor(col, true, false, true))
            {
                magenta = pos;
                continue;
            }
            ParticleSystem.Particle p = new ParticleSystem.Particle();
            // Adding half a voxel puts the particle at the voxel's middle: voxel x 2 at scale 1
            // gives 2.5. The markers are stored without this half.
            p.position = pos + half;
            p.startColor = col;
            p.startSize = scale;
            particles.Add(p);
        }
        return particles;
    }

    static void SetParticles(ParticleSystem ps, List<ParticleSystem.Particle> particles, Vector3 centre)
    {
        if (ps == null)
        {
            return;
        }
        // The centre is subtracted, so a particle whose position equals the centre lands at the
        // system's origin, the point ExplodeMe pushes away from.
        ParticleSystem.Particle[] particleArray = particles.ToArray();
        for (int i = 0; i < particleArray.Length; i++)
        {
            particleArray[i].position -= centre;
            particleArray[i].velocity = Vector3.zero;
        }
        // The limit is set to exactly this count so that SetParticles can hold every voxel.
        ps.maxParticles = particleArray.Length;
        ps.SetParticles(particleArray, particleArray.Length);
        // Pausing stops the simulation, so the voxels stay still where they were placed.
        ps.Pause(true);
    }

    public void LoadVoxels(QuestionData question)
    {
        // The state is reset first, so a null question stops any explosion and zeroes both
        // markers. The particles already in the systems are left as they are.
        exploding = false;
        vCentrePos = Vector3.zero;
        vViewClueFrom = Vector3.zero;
        if (question == null)
        {
            return;
        }

        List<ParticleSystem.Particle> main = new List<ParticleSystem.Particle>();
        Vector3 markerSum = Vector3.zero;
        // The magenta markers of the people's models are read but ignored.
        Vector3 unused = Vector3.zero;
        float x = 0;
        for (int i = 0; i < question.voxList.Count; i++)
        {
            Vector3 centre = Vector3.zero;
            float width;
            // Each model starts where the previous one ended: with widths 10 and 6 at scale 1,
            // they start at x 0 and x 10.
            main.AddRange(ReadModel(question.voxList[i], new Vector3(x, 0, 0), ref centre, ref unused, out width));
            markerSum += centre;
            x += width * scale;
        }
        if (question.voxList.Count > 0)
        {
            // A model without a green marker adds zero but still counts in the divisor: markers at
            // (5,0,0) and none give (2.5,0,0).
            vCentrePos = markerSum / question.voxList.Count;
        }
        SetParticles(mainSystem, main, vCentrePos);

        // The prop shares the people's frame: its own green marker sits on their centre.
        List<ParticleSystem.Particle> clue = new List<ParticleSystem.Particle>();
        for (int i = 0; i < question.voxListClue.Count; i++)
        {
            Vector3 centre = Vector3.zero;
            Vector3 magenta = Vector3.zero;
            float width;
            List<ParticleSystem.Particle> prop = ReadModel(question.voxListClue[i], Vector3.zero, ref centre, ref magenta, out width);
            for (int p = 0; p < prop.Count; p++)
            {
                ParticleSystem.Particle particle = prop[p];
                // This moves the prop so that its green marker lands on vCentrePos. SetParticles
                // then takes vCentrePos off, so the marker ends up at the system's origin.
                particle.position += vCentrePos - centre;
                clue.Add(particle);
            }
            // Zero stands for no marker, so a magenta voxel at the prop's own origin is not seen.
            // Among several props, the last one with a marker wins.
            if (magenta != Vector3.zero)
            {
                // This value is in model space, like vCentrePos. Taking vCentrePos off gives the
                // point in the systems' local space.
                vViewClueFrom = magenta - centre + vCentrePos;
            }
        }
        SetParticles(clueSystem, clue, vCentrePos);
    }

    public void Hide()
    {
        exploding = false;
        if (mainSystem != null)
        {
            mainSystem.gameObject.SetActive(false);
        }
        if (clueSystem != null)
        {
            clueSystem.gameObject.SetActive(false);
        }
    }

    public void ShowParticleSystems(bool showClueProp)
    {
        if (mainSystem != null)
        {
            mainSystem.gameObject.SetActive(true);
        }
        if (clueSystem != null)
        {
            clueSystem.gameObject.SetActive(showClueProp);
        }
    }

    /// <summary>
    /// Every particle flies out from the centre.
    /// </summary>
    public void ExplodeMe()
    {
        exploding = true;
        EditParticles(p =>
        {
            // Velocities point from the system's origin. A particle exactly at the origin would
            // normalize to zero, so it gets a random direction instead.
            p.velocity = (p.position.sqrMagnitude > 0 ? p.position.normalized : Random.onUnitSphere) * explodeSpeed;
            return p;
        });
    }

    void Update()
    {
        if (exploding)
        {
            EditParticles(p =>
            {
                // Positions are stepped by hand each frame: at an explodeSpeed of 20 and 60 frames
                // a second, a particle moves about 0.33 a frame.
                p.position += p.velocity * Time.deltaTime;
                return p;
            });
        }
    }

    /// <summary>
    /// Each system's particles are copied out, edited and written back. Particle is a struct, so
    /// each edit returns the changed copy. Play resumes a system that SetParticles paused.
    /// </summary>
    void EditParticles(System.Func<ParticleSystem.Particle, ParticleSystem.Particle> edit)
    {
        foreach (ParticleSystem ps in new ParticleSystem[] { mainSystem, clueSystem })
        {
            if (ps == null)
            {
                continue;
            }
            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.particleCount];
            // GetParticles returns how many it actually copied, and only that many are edited and
            // written back.
            int count = ps.GetParticles(particles);
            for (int i = 0; i < count; i++)
            {
                particles[i] = edit(particles[i]);
            }
            ps.SetParticles(particles, count);
            ps.Play();
        }
    }
}
