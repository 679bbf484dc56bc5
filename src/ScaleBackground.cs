/*
 * Each frame, after Update, scales a background quad to exactly fill the perspective camera's view
 * at its local z distance and eases its color toward GameManager's target.
 */
using UnityEngine;

public class ScaleBackground : MonoBehaviour {
	public Camera camera;
	public GameObject background;
	public float distance;


	public Color backgroundColor_Default;
	public Color currentBGColor;
	public Color targetBGColor;
	public Material bgMaterial;
	public float lerpRate = .1f;

	void Start () {
		Renderer renderer = background.GetComponent<Renderer> ();
		// renderer.material gives this object its own material instance.
		bgMaterial = renderer.material;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		distance = background.transform.localPosition.z;
		// Height is 2·d·tan(fov/2); fov 60 at d 10 gives about 11.55, and at 16:9 the width is
		// about 20.53.
		float frustumHeight = 2.0f * Mathf.Tan( 0.5f * camera.fieldOfView * Mathf.Deg2Rad ) * distance;
		float frustumWidth = 2.0f * Mathf.Tan ( 0.5f * camera.fieldOfView * Mathf.Deg2Rad) * distance * Screen.width/Screen.height;
		background.transform.localScale = new Vector3 (frustumWidth, frustumHeight,1f);

		targetBGColor = GameManager.Instance.targetColor;
		// At lerpRate 0.1 and 60 fps, each frame closes about 0.17% of the remaining gap.
		currentBGColor = Color.Lerp (currentBGColor, targetBGColor, lerpRate * Time.deltaTime);
		bgMaterial.color = currentBGColor;
	}
}
