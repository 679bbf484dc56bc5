/*
 * Spawns the missile prefab at the invader's position plus vLaunchOffset and plays the fire sound
 * through MasterAudio when one is named. Nothing happens if invaderObj is not set.
 */
using UnityEngine;

public class InvaderFire : MonoBehaviour
{
    public GameObject invaderObj;
    public GameObject missilePrefab;
    public Vector3 vLaunchOffset = Vector3.zero;
    public string audioFire = string.Empty;

    public void FireMissile()
    {
        if (invaderObj)
        {
            GameObject.Instantiate(missilePrefab, invaderObj.transform.position + vLaunchOffset, Quaternion.identity);
            if (audioFire != string.Empty)
                DarkTonic.MasterAudio.MasterAudio.PlaySound(audioFire);
        }
    }

}
