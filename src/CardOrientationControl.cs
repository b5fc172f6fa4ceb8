/*
 * Turns accelerometer readings into a card tilt. The reading is rotated by viewingAngle, then
 * smoothed quickly into currentOrientation and slowly into a drifting frame of reference. In
 * relative mode only the difference between the two counts, so a device held still eases back
 * toward no tilt. The result is clamped to ±orientaitonMagnitude degrees. It either rotates this
 * transform or is passed to the child CardLayers as a view rotation.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{
    public class CardOrientationControl : MonoBehaviour
    {	
        public float orientationSpeed = 100f;
        public float orientaitonMagnitude = 40f;
        public float viewingAngle = 45f;
        public float speed = 0.1f;
        public bool rotateTheWholeCard = false;
        public bool relative = true;

        Vector3 measuredOrientation = Vector3.zero;
        Vector3 currentOrientation = Vector3.back;
        Vector3 currentFrameOfReference = Vector3.back;
        Vector3 currentDiff = Vector3.zero;
        CardLayers layers;
        void OnEnable()
        {
            // Found once on enable; if there is none, Update does nothing.
            layers = GetComponentInChildren<CardLayers>();
        }

        void Update()
        {
            if(layers != null)
            {
                // Weak readings are skipped, so all state keeps its last values.
                if(Input.acceleration.sqrMagnitude > 0.001f)    // there is no support for accelerometer in unity editor
                {
                    measuredOrientation = Input.acceleration;
                    measuredOrientation = Quaternion.AngleAxis(viewingAngle, Vector3.right) * measuredOrientation;
                    // A factor of 5 makes the orientation follow quickly, while speed (0.1) makes
                    // the reference frame lag far behind.
                    currentOrientation = Vector3.Slerp(currentOrientation, measuredOrientation, Time.deltaTime * 5f);
                    currentFrameOfReference = Vector3.Slerp(currentFrameOfReference, currentOrientation, Time.deltaTime * speed);

                    if (relative)
                    {
                        currentDiff = currentOrientation - currentFrameOfReference;
                    }
                    else
                    {
                        currentDiff = currentOrientation;
                    }

                    // Components are treated as radians: diff.x 0.2 gives about 19.9°, while 0.5
                    // gives 47.9°, which is clamped to 40.
                    var y = orientationSpeed * Mathf.Sin(-currentDiff.y);
                    var x = orientationSpeed * Mathf.Sin(currentDiff.x);
                    y = Mathf.Clamp(y, -orientaitonMagnitude, orientaitonMagnitude);
                    x = Mathf.Clamp(x, -orientaitonMagnitude, orientaitonMagnitude);

                    if(rotateTheWholeCard)
                    {
                        // Uses the same clamped values as x and y: the y value turns about the x
                        // axis and the x value about the y axis.
                        transform.rotation = Quaternion.Euler(Mathf.Clamp(orientationSpeed * Mathf.Sin(-currentDiff.y), -orientaitonMagnitude, orientaitonMagnitude),
                            Mathf.Clamp(orientationSpeed * Mathf.Sin(currentDiff.x), -orientaitonMagnitude, orientaitonMagnitude), 0);
                    }
                    else if(layers != null)
                    {
                        // Passed as (rotX, rotY), with x negated.
                        layers.SetViewRotation(y,-x);
                    }
                }
            }
        }
    }

}
