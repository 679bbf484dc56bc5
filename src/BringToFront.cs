/*
 * Puts its object last among its siblings on each enable, drawing it on top.
 */
using UnityEngine;

public class BringToFront : MonoBehaviour {

	void OnEnable () {
		transform.SetAsLastSibling ();
		RectTransform rectTransform = GetComponent<RectTransform> ();
		if (rectTransform) {
			rectTransform.SetAsLastSibling ();
		}
	}
	

}
