/*
 * A Cutscene groups a scene object with its particle effects. CutsceneManager activates one
 * cutscene by index, loads the active question's voxel data into its main particles, enables its
 * object, and remembers the index so EndCutscene can disable it. CutsceneEvents_Generic exposes
 * parameterless methods that can be hooked to events: starting the listed particle systems,
 * shaking the camera, and ending the current cutscene through the manager.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Cutscene
{
    public GameObject cutsceneObj;
    public ParticleVOX mainParticles;
    public ParticleVOX clueParticles;
}

public class CutsceneManager : Singleton<CutsceneManager>
{
    public List<Cutscene> cutscenes = new List<Cutscene>();
    public int testIndex = -1;
    public int activeIndex = -1;

    void Start ()
    {
        	
	}
	
	// Update is called once per frame
	void Update ()
    {
		// Setting testIndex in the inspector plays that cutscene once. The index is cleared before
		// the call, so the cutscene does not restart on every frame.
		if (testIndex != -1)
        {
            int oldindex = testIndex;
            testIndex = -1;
            ActivateCutscene(oldindex);
        }
	}

    public void ActivateCutscene(int index)
    {
        if (index < cutscenes.Count)
        {
            if (cutscenes[index].mainParticles != null)
            {
                // The voxels are loaded before the object is enabled, so the particles already
                // hold the question's data when the cutscene appears.
                cutscenes[index].mainParticles.LoadVoxels(Singleton<QuestionManager>.Instance.GetActiveQuestionData());
            }
            if (cutscenes[index].cutsceneObj != null)
            {
                cutscenes[index].cutsceneObj.SetActive(true);
            }
            activeIndex = index;
        }
    }

    public void EndCutscene()
    {
        // activeIndex is not cleared after ending, so a later EndCutscene disables the same object
        // again.
        if (activeIndex != -1 && activeIndex < cutscenes.Count)
        {
            if (cutscenes[activeIndex].cutsceneObj != null)
            {
                cutscenes[activeIndex].cutsceneObj.SetActive(false);
            }
        }
    }
}

public class CutsceneEvents_Generic : MonoBehaviour
{
    public CameraShake cameraShake;
    public List<ParticleSystem> particleSystemList = new List<ParticleSystem>();

    void Start ()
    {
		
	}
	
	void Update ()
    {
		
	}

    public void ActivateParticleSystems()
    {
        foreach (ParticleSystem p in particleSystemList)
        {
            p.gameObject.SetActive(true);
            p.Play();
        }
    }

    public void ShakeCamera()
    {
        if (cameraShake)
        {
            cameraShake.ShakeCamera(-1f, -1f, -1f);
        }
    }

    public void EndCutscene()
    {
        CutsceneManager.Instance.EndCutscene();
    }
}
