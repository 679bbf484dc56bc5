using UnityEngine;

/// <summary>
/// Shakes its transform for a while, then settles back where it was.
/// </summary>
public class CameraShake : MonoBehaviour
{
    public float shakeDuration = 0.5f;
    public float shakeAmount = 0.2f;
    public float decreaseFactor = 1.0f;

    Vector3 originalPos;
    float shakeTimer;
    float amount;
    float decrease;

    /// <summary>
    /// Each value of -1 takes the inspector default.
    /// </summary>
    public void ShakeCamera(float duration, float _amount, float _decrease)
    {
        if (shakeTimer <= 0)
        {
            originalPos = transform.localPosition;
        }
        shakeTimer = duration < 0 ? shakeDuration : duration;
        amount = _amount < 0 ? shakeAmount : _amount;
        decrease = _decrease < 0 ? decreaseFactor : _decrease;
    }

    void Update()
    {
        if (shakeTimer > 0)
        {
            shakeTimer -= Time.deltaTime * decrease;
            transform.localPosition = shakeTimer > 0 ? originalPos + Random.insideUnitSphere * amount : originalPos;
        }
    }
}
