/*
 * Drives the camera's field of view each frame from the game mode read off the GameManager
 * singleton. The fov field is the shared zoom target: Awake seeds it from the camera and
 * two-finger pinches move it. While fingers are down the camera snaps to it; otherwise the camera
 * eases toward it. In the question-related modes the camera itself widens by a fixed step per
 * frame and fov is left alone, so returning to a view mode eases back to the old target.
 */
using UnityEngine;

public class PinchZoom : MonoBehaviour 
{
	public Camera camera;
	public float minFOV;
	public float maxFOV;
	public float fov;
	public float perspectiveZoomSpeed = 0.5f;        // The rate of change of the field of view in perspective mode.
	public float orthoZoomSpeed = 0.5f;			// The rate of change of the orthographic size in orthographic mode.
    public float ZoomOutSpeed = 1.0f;
    public float ZoomOutSpeedQuestion = 1.0f;

    Vector2 previousPos = Vector2.zero;

    void Awake()
    {
        fov = camera.fieldOfView;
    }

    void Update()
    {

        if (Singleton<GameManager>.Instance.gameMode == GameManager.GameMode.View || Singleton<GameManager>.Instance.gameMode == GameManager.GameMode.ViewAnswered)
        {
            // While pinching, the target is applied directly so the zoom tracks the fingers.
            // Otherwise a Lerp by 0.1 closes a tenth of the remaining gap each frame, e.g. 60
            // toward 40 gives 58, then 56.2.
            if (UpdatePinchZoom())
            {
                camera.fieldOfView = fov;
            }
            else
            {
                camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, fov, 0.1f);
            }
        }
        else if (Singleton<GameManager>.Instance.gameMode == GameManager.GameMode.Question || 
            Singleton<GameManager>.Instance.gameMode == GameManager.GameMode.Clue ||
            Singleton<GameManager>.Instance.gameMode == GameManager.GameMode.Correct ||
            Singleton<GameManager>.Instance.gameMode == GameManager.GameMode.GiveYouThat ||
            Singleton<GameManager>.Instance.gameMode == GameManager.GameMode.AnsweredExplode)
        {
            camera.fieldOfView += (ZoomOutSpeedQuestion);
            camera.fieldOfView = Mathf.Clamp(camera.fieldOfView, minFOV, maxFOV);

        }
        else
        {
            fov += (ZoomOutSpeed * perspectiveZoomSpeed);
            fov = Mathf.Clamp(fov, minFOV, maxFOV);
            camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, fov, 0.1f);

        }           
	}


    bool UpdatePinchZoom()
    {

        if (Input.touchCount == 2)
        {
            var touchZero = Input.GetTouch(0);
            var touchOne = Input.GetTouch(1);

            // Subtracting this frame's movement recovers where each finger was on the previous
            // frame.
            var touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            var touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            UpdateZoom(touchZero.position, touchOne.position, touchZeroPrevPos, touchOnePrevPos);

            return true;
        }
        return false;
    }

    void UpdateZoom(Vector2 vtouchPos0, Vector2 vtouchPos1, Vector2 vtouchPrevPos0, Vector2 vtouchPrevPos1)
    {
        var prevTouchDeltaMag = (vtouchPrevPos0 - vtouchPrevPos1).magnitude;
        var touchDeltaMag = (vtouchPos0 - vtouchPos1).magnitude;
        // Positive when the fingers close: e.g. 200 pixels apart last frame and 150 now gives 50,
        // and times 0.5 that adds 25 to fov, zooming out. Spreading the fingers zooms in.
        var deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

        if (camera.orthographic)
        {
            camera.orthographicSize += deltaMagnitudeDiff * (orthoZoomSpeed);
            // Only a lower bound of 0.1 applies here, keeping the size positive; the field-of-view
            // branch is clamped both ways.
            camera.orthographicSize = Mathf.Max(camera.orthographicSize, 0.1f);
        }
        else
        {
            fov += deltaMagnitudeDiff * perspectiveZoomSpeed;
            fov = Mathf.Clamp(fov, minFOV, maxFOV);
        }
    }
}
