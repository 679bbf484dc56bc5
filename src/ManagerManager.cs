/*
 * Holds public ready flags for the save, clue, game, question and round managers on an object kept
 * across scene loads. DisplayStatuses logs them only when dbg_mm is true, which starts false and
 * is never set in this class.
 */
using UnityEngine;

public class ManagerManager : Singleton<ManagerManager> {
    private bool dbg_mm = false;
    public bool saveManagerReady = false;
    public bool clueManagerReady = false;
    public bool gameManagerReady = false;
    public bool questionManagerReady = false;
    public bool roundManagerReady = false;

    void Awake() {
        DontDestroyOnLoad(transform);
    }

    public void DisplayStatuses() {
        if (dbg_mm) {
            Debug.Log("MANAGER STATUSES");
            Debug.Log("saveManagerReady : " + saveManagerReady);
            Debug.Log("clueManagerReady : " + clueManagerReady);
            Debug.Log("gameManagerReady : " + gameManagerReady);
            Debug.Log("questionManagerReady : " + questionManagerReady);
            Debug.Log("roundManagerReady : " + roundManagerReady);
        }
    }
}
