using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// A beam shot from where the effect stands to a point: the effect turns its +X axis to the
    /// point, and a line renderer of the beam, if it has one, is drawn between the two.
    /// </summary>
    public class ZapBeam : MonoBehaviour
    {
        public Vector3 target { get; private set; }

        public void Zap(Vector3 target)
        {
            this.target = target;

            Vector3 start = transform.position;
            Vector3 delta = target - start;
            if (delta.sqrMagnitude > 0f)
            {
                transform.rotation = Quaternion.FromToRotation(Vector3.right, delta);
            }

            LineRenderer line = GetComponentInChildren<LineRenderer>();
            if (line != null)
            {
                line.useWorldSpace = true;
                line.SetVertexCount(2);
                line.SetPosition(0, start);
                line.SetPosition(1, target);
            }
        }
    }
}
