/*
 * Spins the object around its Z axis in each physics step, scaled so that cogs with fewer teeth
 * turn faster.
 */
using UnityEngine;

public class Cog : MonoBehaviour
{
    public float teethCount = 8;
    public float speed = 30;
    public bool clockwise = true;
    public float updateDelay = 0;

    float rotateAmount = 0;
    Vector3 vRot = Vector3.zero;
    void Start ()
    {
        // The rate is in degrees per second and is scaled against an 8-tooth cog. For example,
        // speed 30 with 16 teeth gives 15, and with 4 teeth gives 60.
        rotateAmount = speed * (8f / teethCount);
        vRot.x = 0;
        vRot.y = 0;
        vRot.z = clockwise ? rotateAmount : -rotateAmount;
	}

    private void FixedUpdate()
    {
        transform.Rotate(vRot * Time.deltaTime);
    }
}
