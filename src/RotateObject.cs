using UnityEngine;
using DarkTonic.MasterAudio;

public class RotateObject : MonoBehaviour
{
    public Camera camera;
    public Transform cameraPosTop = null;
    public Transform cameraPosBottom = null;
    public Transform cameraPosQuestion = null;
    public Transform cameraLookAtTop = null;
    public Transform cameraLookAtBottom = null;
    public Transform cameraQuestionLookAt = null;
    public Transform cameraQuestion = null;
    public Transform cameraClue = null;
    public Transform cameraClueLookAt = null;
    public Vector3 vCameraLookAt = Vector3.zero;
    public Vector3 vCameraLookAtVelocity = Vector3.zero;
    public Vector3 vCameraVelocity = Vector3.zero;
    public float cameraTransitionTime = 0.1f;
    public bool inQuestionMode = false;
    public bool inClueMode = false;
    public float normalisedCamPos = 0.0f;
    
    /// <summary>
    /// Ring buffer of the last five drag offsets, averaged to smooth the spin speed.
    /// </summary>
    private Vector3[] mouseOffsets = new Vector3[5];

    private bool spinEnabled = false;

    float xSensitivity;                                                 // horizontal sensitivitiy of mouse
    public float ySensitivity;                                          // vertical sensitivitiy of rotation
    public Transform objectToRotate;                                    // Selects the transform to be rotated
    private Vector3 mouseReference;                                     // position in space of our reference (space where we are dragging from)   
    private Vector3 mouseOffset;                                        // direction that we are dragging in, that the user wants the object to rotate on

    /// <summary>
    /// Always kept in 0..4 by the modulo at each insert.
    /// </summary>
    private int insertOffsetPoint = 0;                                  // where to put the next offset value
    private Vector3 rotationRate;                                       // rate of rotation
    private Vector3 currentRotation;

    private float slowDownRateCurrent;
    public float slowDownRateSlow = 0.01f;                              // rate of slowdown when autorotating
    public float slowDownRateFast = 0.1f;

    private bool isRotating;

    public float swipeTopNorm = 0.75f;                                  // % of screen to enable spin
    public float swipeBottomNorm = 1f;
    public float swipeBottomNormKB = 1f;

    float autoRotateTimer;                                              // Time before auto rotate and change auto rotate direction
    public float autoRotateTime = 2.0f;                                 // duration of auto rotate then wait for flip

    public float autoRotateRate = 1.0f;                                 // auto rotation
    float autoRotateDirection = 1.0f;                                   // auto rotation direction
    float targetRotateRate;

    Vector3 vTargetRotation = Vector3.zero;
    Vector3 vTargetRotVelocity = Vector3.zero; 
    bool gotoTargetRotation = false;

    public ParticleVOX particleVOX;

    // Use this for initialization
    void Start()
    {
        xSensitivity = 0.4f;
        rotationRate = Vector3.zero;
        currentRotation = Vector3.zero;

        slowDownRateCurrent = slowDownRateSlow;
        spinEnabled = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (Singleton<SettingsManager>.Instance && !Singleton<SettingsManager>.Instance.autoSpin)
        {
            autoRotateTimer = 0;
        }

        // While easing to a target angle, drag input and the mode handling below are skipped until
        // within 0.1 degrees.
        if (gotoTargetRotation)
        {
            // wrap the rotation
            currentRotation.y = currentRotation.y % 360.0f;

            currentRotation = Vector3.SmoothDamp(currentRotation, vTargetRotation, ref vTargetRotVelocity, 0.1f);
            objectToRotate.transform.rotation = Quaternion.Euler(currentRotation);

            float distanceToTarget = (vTargetRotation - currentRotation).magnitude;
            if (distanceToTarget < 0.1f)
            {
                this.rotationRate = Vector3.zero;
                gotoTargetRotation = false;
            }
            return;
        }
        else if (spinEnabled && !Singleton<TutorialManager>.Instance.tutorialActive)
        {
            if (Input.GetMouseButtonDown(0))
            {                                                               // when left button is pressed, record reference

                Vector3 fakePos = Input.mousePosition;
                // Only y is normalised, to compare against the screen fractions swipeBottomNorm
                // and swipeTopNorm.
                fakePos.y /= Screen.height;

                float swipeBottom = swipeBottomNorm;
                if (inQuestionMode) swipeBottom = swipeBottomNormKB;             // if in question mode, only need to get past the keyboard
                // A drag starts only inside this vertical band, so presses on menus or the
                // keyboard do not spin the model.
                if (fakePos.y > swipeBottom && fakePos.y < swipeTopNorm)
                {                       // if we press the mouse but below a threshold we don't rotate
                    autoRotateTimer = 0;
                    isRotating = true;                                      // set rotation flag to true

                    for (int i = 0; i < mouseOffsets.Length; i++)
                    {
                        mouseOffsets[i] = Vector3.zero;                   // clear our history of offsets
                    }
                    mouseReference = Input.mousePosition;                     // record reference
                }
            }
            // if mouse is not pressed anymore set rotation flag to false but only if was previously set in update!
            else if (!Input.GetMouseButton(0)) isRotating = false;              // no need to reset the rate of rotation (one wants the object to spin for a while)
        }

        // if rotation flag was set to true by mouse being pressed:
        if (isRotating)
        {
            autoRotateTimer = 0;

            // offset = reference position minus the mouse position in this frame
            mouseOffset = (Input.mousePosition - mouseReference);

            // Offsets are per frame, as mouseReference is reset to the current position at the end
            // of each frame while held.
            mouseOffsets[insertOffsetPoint] = mouseOffset;
            insertOffsetPoint = (insertOffsetPoint + 1) % mouseOffsets.Length;

            Vector3 avOffset = Vector3.zero;
            for (int i = 0; i < mouseOffsets.Length; i++)
            {
                avOffset += mouseOffsets[i];
            }
            // Always divided by the full length, so the first frames after a press spin slower:
            // one 50 pixel move averages to 10.
            avOffset /= mouseOffsets.Length;

            float verticalToRotationOffset = -avOffset.x;

            rotationRate.y = verticalToRotationOffset * xSensitivity;               // rotation rate is the drag multiplied by the horizontal sensitivity
            // Auto-rotate later keeps the direction of the last drag.
            autoRotateDirection = Mathf.Sign(rotationRate.y);

            normalisedCamPos -= (avOffset.y / Screen.height) * ySensitivity;      // up and down view adjustment
            normalisedCamPos = Mathf.Clamp(normalisedCamPos, 0.0f, 1.0f);
        }
        else
        {
            // Capped at autoRotateTime so it cannot grow without end while idle.
            autoRotateTimer = Mathf.Min(autoRotateTimer + Time.deltaTime, autoRotateTime);
            if (autoRotateTimer >= autoRotateTime)
            {
                // apply some auto rotate - for fun
                float autoRotRate = autoRotateRate * Time.deltaTime * autoRotateDirection;

                // if there is already momentum greater than the rotation itd be adding then use that
                if (Mathf.Abs(rotationRate.y) > Mathf.Abs(autoRotRate))
                {
                    targetRotateRate = rotationRate.y;
                }
                else
                {
                    targetRotateRate = autoRotRate;
                }

                rotationRate.y = Mathf.Lerp(rotationRate.y, targetRotateRate, 0.15f);
            }
        }

        // Runs every frame, even during drags, so slowDownRateCurrent sets how fast the spin
        // fades: at 0.1, 10% is lost each frame.
        rotationRate = Vector3.Lerp(rotationRate, Vector3.zero, slowDownRateCurrent);          // slowly decelerate rotation rate 

        // Cleared each frame and set again only by the Question or Clue cases, which UpdateCamera
        // reads.
        inQuestionMode = false;
        inClueMode = false;

        currentRotation += rotationRate;

        switch (Singleton<GameManager>.Instance.gameMode)
        {
            case GameManager.GameMode.Question:
                objectToRotate.transform.rotation = Quaternion.Euler(currentRotation);

                inQuestionMode = true;
                EnableSpin(false);
                break;

            case GameManager.GameMode.View:
            case GameManager.GameMode.ViewAnswered:
                objectToRotate.transform.rotation = Quaternion.Euler(currentRotation);
                EnableSpin(false);
                break;

            // Returns before the camera update, and resets the drag reference so the next drag
            // does not jump.
            case GameManager.GameMode.AnsweredExplode:
                EnableSpin(false);
                mouseReference = Input.mousePosition;
                return;

            case GameManager.GameMode.Clue:

                objectToRotate.transform.rotation = Quaternion.Euler(currentRotation);
                inClueMode = true;
                EnableSpin(false);
                break;

            case GameManager.GameMode.Round:
                // Round mode resets the model to identity every frame.
                DisableSpin(true);
                break;
        } 

        if (Input.GetMouseButton(0)) { mouseReference = Input.mousePosition; }

        UpdateCamera();
    }

    private void UpdateCamera()
    {
        // normalisedCamPos 0 gives the top pose, 1 the bottom; the question and clue poses
        // override both.
        Vector3 vCameraPos = Vector3.Lerp(cameraPosTop.position, cameraPosBottom.position, normalisedCamPos);
        Vector3 vCameraLookAt = Vector3.Lerp(cameraLookAtTop.position, cameraLookAtBottom.position, normalisedCamPos);

        if (inQuestionMode)
        {
            vCameraPos = cameraQuestion.position;
            vCameraLookAt = cameraQuestionLookAt.position;
        }
        else
        if (inClueMode)
        {
            vCameraPos = cameraClue.position;
            vCameraLookAt = cameraClueLookAt.position;
        } 

        // Both position and look-at target are smoothed, so mode changes ease the camera instead
        // of cutting.
        camera.transform.position = Vector3.SmoothDamp(camera.transform.position, vCameraPos, ref vCameraVelocity, cameraTransitionTime);
        this.vCameraLookAt = Vector3.SmoothDamp(this.vCameraLookAt, vCameraLookAt, ref vCameraLookAtVelocity, cameraTransitionTime);

        camera.transform.LookAt(this.vCameraLookAt);
    }

    public void SetSlowDownRate(bool slow = true)
    {
        slowDownRateCurrent = slow ? slowDownRateSlow : slowDownRateFast;
    }

    public void DisableSpin(bool resetRotation = true)
    {
        slowDownRateCurrent = slowDownRateFast;
        spinEnabled = false;

        if (resetRotation)
        {
            isRotating = false;
            rotationRate = Vector3.zero;
            // Unlike EnableSpin, this also clears currentRotation, so the model restarts from
            // zero.
            currentRotation = Vector3.zero;
            objectToRotate.transform.rotation = Quaternion.identity;
            autoRotateTimer = 0;
        }
    }

    public void EnableSpin(bool resetRotation)
    {
        slowDownRateCurrent = slowDownRateSlow;
        spinEnabled = true;

        if (resetRotation)
        {
            isRotating = false;
            rotationRate = Vector3.zero;
            objectToRotate.transform.rotation = Quaternion.identity;
            autoRotateTimer = 0;
        }
    }

    public void SetViewForQuestion()
    {
        // snap to top
        EnableSpin(true);
        gotoTargetRotation = false;
    }

    public void SetViewForCorrectAnswer()
    {
        DisableSpin(false);
        gotoTargetRotation = true;
        // Targets 360 rather than 0; with y wrapped by % 360 the model finishes the turn it was
        // making in the positive direction.
        vTargetRotation = new Vector3(0, 360, 0);
        vTargetRotVelocity = Vector3.zero; 
    }

    public void SetViewFromClueRevealPosition()
    {
        // face the direction of the selected voxels
        if (particleVOX && particleVOX.vViewClueFrom.magnitude > 0.1f)
        {
            Vector3 vDir = particleVOX.vViewClueFrom - particleVOX.vCentrePos;
            // Yaw that faces the clue point, with -z as the forward axis.
            float angle = Mathf.Atan2(vDir.x, -vDir.z) * Mathf.Rad2Deg;

            DisableSpin(false);
            gotoTargetRotation = true;
            vTargetRotation = new Vector3(0, angle, 0);
            vTargetRotVelocity = Vector3.zero;
            objectToRotate.transform.rotation = Quaternion.Euler(currentRotation);
        }
    }
}
