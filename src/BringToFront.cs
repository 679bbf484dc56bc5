using UnityEngine;

public class BringToFront : MonoBehaviour {

	void OnEnable () {
		transform.SetAsLastSibling ();
		RectTransform a = GetComponent<RectTransform> ();
		if (a) {
			a.SetAsLastSibling ();
		}
	}
	

}
