using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Keeps the aimed part of an effect, e.g. the far end of a beam, on a target: a fixed point or
    /// a transform it follows. Without an aimed part set, the whole effect goes to the target.
    /// </summary>
    public class TargetSetter : MonoBehaviour
    {
        public Transform targetObject;

        private Transform targetTransform;
        private Vector3 targetOffset;
        private Vector3 targetPosition;

        /// <summary>
        /// The followed transform's position plus the offset, or the fixed point.
        /// </summary>
        public Vector3 TargetPosition
        {
            get { return targetTransform != null ? targetTransform.position + targetOffset : targetPosition; }
        }

        public void SetTargetPosition(Vector3 position)
        {
            targetTransform = null;
            targetPosition = position;
            Apply();
        }

        public void SetTargetTransform(Transform target, Vector3 offset = default(Vector3))
        {
            targetTransform = target;
            targetOffset = offset;
            // Where the target was last seen stays the aim once it is gone.
            targetPosition = target.position + offset;
            Apply();
        }

        void LateUpdate()
        {
            Apply();
        }

        private void Apply()
        {
            if (targetTransform != null)
            {
                targetPosition = targetTransform.position + targetOffset;
            }

            Transform aimed = targetObject != null ? targetObject : transform;
            aimed.position = targetPosition;
        }
    }
}
