/*
 * In each late update, turns the object to face the same way as the main camera, after the camera
 * has moved for the frame.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class Billboard : MonoBehaviour
    {
        public bool onlyUpdateOnce;
        public bool resetRotation;
        private Transform cachedTransform;
        private bool updatedOnce;

        private void Awake()
        {
            cachedTransform = transform;
        }

        private void LateUpdate()
        {
            // With onlyUpdateOnce set, the object is oriented only on the first frame that finds a
            // main camera.
            if (updatedOnce && onlyUpdateOnce)
                return;

            if (UnityEngine.Camera.main == null)
                return;

            Transform camera = UnityEngine.Camera.main.transform;
            cachedTransform.LookAt(cachedTransform.position + camera.rotation * Vector3.forward, camera.rotation * Vector3.up);
            // Overrides the facing just computed, so the object keeps a fixed world rotation.
            if (resetRotation)
                cachedTransform.rotation = Quaternion.identity;
            updatedOnce = true;
        }
    }
}
