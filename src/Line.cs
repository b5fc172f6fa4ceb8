using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    [Serializable]
    public struct Line
    {
        public Vector2 a, b;

        public float m
        {
            get
            {
                float deltaX = b.x - a.x;
                float deltaY = b.y - a.y;

                // A vertical segment reports float.MaxValue as its slope. GetIntersection checks
                // for this value.
                if (deltaX == 0)
                    return deltaX < 0 ? float.MinValue : float.MaxValue;

                return deltaY / deltaX;
            }
        }

        /// <summary>
        /// True when C lies counterclockwise of the direction from A to B. The comparison is
        /// strict, so three collinear points give false.
        /// </summary>
        static bool CCW(Vector2 A, Vector2 B, Vector2 C)
        {
            return (C.y - A.y) * (B.x - A.x) > (B.y - A.y) * (C.x - A.x);
        }

        /**
         * Returns true if line intersects other line
         * */
        public static bool Intersect(Line s1, Line s2)
        {
            // The segments cross only when each one's endpoints fall on opposite sides of the
            // other. A touching endpoint or a collinear overlap can fail this test.
            return CCW(s1.a, s2.a, s2.b) != CCW(s1.b, s2.a, s2.b)
                && CCW(s1.a, s1.b, s2.a) != CCW(s1.a, s1.b, s2.b);
        }

        /**
         * Returns the intersection point of the two lines
         * */
        public static Vector2 GetIntersection(Line s1, Line s2)
        {
            // get slopes
            float m1 = s1.m;
            float m2 = s2.m;

            // mX + b = y, so b = y - mX
            float b1 = s1.a.y - m1 * s1.a.x;
            float b2 = s2.a.y - m2 * s2.a.x;

            // intersection
            // mx+b = mx+b
            // solve out for x..
            // m1x1 -m2x2 = b2 - b1 : then x = (b2-b1) / (m1-m2)
            float x = (b2 - b1) / (m1 - m2);
            // y = m1x+b
            float y = s1.a.y + m1 * (x - s1.a.x);

            // check if lines are "inverted", i.e. have oo in slope
            if (m1 >= float.MaxValue || m1 <= float.MinValue)
            {
                // s1 = vertical
                x = s1.a.x;
                y = b2 + m2 * x;
            }
            else if (m2 >= float.MaxValue || m1 <= float.MinValue)
            {
                // s2 = vertical
                x = s2.a.x;
                y = b1 + m1 * x;
            }

            // return point of intersection
            return new Vector2(x, y);
        }
    }
}
