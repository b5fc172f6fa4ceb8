/*
 * Hides a mesh renderer when it comes too close to the map camera and shows it again otherwise. It
 * also switches the renderer on Unity's became-visible and became-invisible callbacks.
 * HideObjectsManager calls Tick only while the object's culling sphere is visible.
 */
using DG.Tweening;
using UnityEngine;
using PrivoTro.TelnoRio;

namespace PrivoTro.DragonFire
{
    public class HideObjectsNotInCameraView : MonoBehaviour
    {
        private Camera cachedCamera;  
        private MeshRenderer cachedRenderer;
        private Transform cachedTransform;
        public float dot;

        float frustumHeight = 0;
        float distance = 0;


        void Awake()
        {
            cachedRenderer  = GetComponent<MeshRenderer>();
            cachedTransform = transform;
        }

        private void Start()
        {
            cachedCamera = MapCameraController.Instance.cam;
        }

        /// <summary>
        /// Serves as the culling-sphere radius: the smaller of the bounds' width and height.
        /// </summary>
        public float GetSize()
        {
            Bounds bounds = cachedRenderer.bounds;
            return Mathf.Min(bounds.size.x, cachedRenderer.bounds.size.y);
        }

        public void Tick(float clipDistance)
        {
            if (cachedRenderer == null)
            {
                return;
            }
            
            var camTransform = cachedCamera.transform;
            Vector3 camDirection = camTransform.forward;
            Vector3 diff = (cachedTransform.position - camTransform.position);
            
            Vector3 meshDirection = diff.normalized;

            dot = Vector3.Dot(camDirection, meshDirection);
            float rad = Mathf.Acos(dot);

            // Cos(Acos(dot)) is the dot itself, so the depth along the view is dot times distance.
            // The frustum height at that depth is 2 × depth × tan(fov/2).
            frustumHeight = 2f * (Mathf.Cos(rad) * diff.magnitude) * Mathf.Tan(cachedCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);

            // Example: with a 60° field of view and a depth of 2, frustum height is about 2.31 and
            // the measure about 4.31, so with clipDistance 4 the mesh is shown. A depth of 1.8
            // gives about 3.88 and hides it.
            distance = Mathf.Cos(rad) * diff.magnitude + frustumHeight;

            if (distance < clipDistance)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        private void Hide()
        {
            if (cachedRenderer.enabled)
            {
                cachedRenderer.enabled = false;
            }
        }

        private void Show()
        {
            if (!cachedRenderer.enabled)
            {
                cachedRenderer.enabled = true;
            }
        }

        private void OnBecameVisible()
        {
            cachedRenderer.enabled = true;
        }

        private void OnBecameInvisible()
        {
            cachedRenderer.enabled = false;
        }
    }
}
