/*
 * Represents a plane whose normal always lies flat (y = 0) at unit length, and gives signed
 * distances from points along with helpers to build or shift it.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class Plane 
    {
        public float constant;
        private Vector3 _normal = new Vector3(0, 0, -1);

        public Plane()
        {
        }

        public Plane(Vector3 normal, float constant)
        {
            this.constant = constant;
            this.normal = normal;
        }

        public Vector3 normal
        {
            get
            {
                return _normal;
            }
            set
            {
                // value is a struct copy, so zeroing y leaves the caller's vector untouched.
                value.y = 0;
                _normal = value.normalized;
            }
        }

        public float distance(Vector3 position, float radius = 0)
        {
            // Example: normal (0,0,-1), constant 0 and position (0,0,-3) give 3; radius 1 gives 2.
            return Vector3.Dot(position, normal) + constant - radius;
        }

        public static Plane FromNormalAndPosition(Vector3 normal, Vector3 position)
        {
            var plane = new Plane(normal, 0);
            // Uses the flattened normal so that the given position lies at distance zero.
            plane.constant = -Vector3.Dot(plane.normal, position);
            return plane;
        }

        public Plane MovedAlong(Vector3 vec)
        {
            return new Plane(normal, constant - Vector3.Dot(normal, vec));
        }
    }
}
