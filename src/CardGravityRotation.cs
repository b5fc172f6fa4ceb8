/*
 * Tilts the object around z to follow the device accelerometer, clamped to ±20 degrees and eased
 * toward the target each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardGravityRotation : MonoBehaviour
{
    private float targetTilt = 0f;
    
    void Update()
    {
        if (Input.acceleration.sqrMagnitude > 0.001f)
        {
            var detectedTilt = -(Quaternion.LookRotation(Input.acceleration, Vector3.up).eulerAngles.y - 180);

            detectedTilt = Mathf.Clamp(detectedTilt, -20f, 20f);
            
            // Changes under half a degree are ignored, so small sensor noise does not make the
            // target jitter.
            if (Mathf.Abs(targetTilt - detectedTilt) > 0.5f)
            {
                targetTilt = detectedTilt;
            }
            
            Quaternion targetRotation = Quaternion.Euler(0f, 0f, targetTilt);
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 5f);
        }
    }
}
