using UnityEngine;

public class Rotater : MonoBehaviour
{
    public Vector3 vRotate = Vector3.zero;
    public float mutliplier = 1;

    // Update is called once per frame
    void Update ()
    {
		// vRotate is in degrees per second on each axis, scaled by mutliplier.
		transform.Rotate(vRotate * Time.deltaTime * mutliplier);
	}
}
