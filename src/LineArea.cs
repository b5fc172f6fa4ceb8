/*
 * Treats the point list as an open polyline, joining each point to the next but never the last
 * back to the first. It finds where a given segment crosses that polyline and draws both in the
 * editor. Intersection and both DrawGizmo overloads walk the same lazily built segments, so edits
 * to points apply on their next call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    [Serializable]
    public class LineArea
    {
        public List<Vector2> points;

        /// <summary>
        /// Yields one Line per consecutive pair, so n points give n-1 segments; for example
        /// (0,0),(1,0),(1,1) give (0,0)-(1,0) and (1,0)-(1,1).
        /// </summary>
        private IEnumerable<Line> lines
        {
            get
            {
                if (points.Count < 2)
                    yield break;

                // Holds the previous point; its starting value is never used, because the first
                // pass only records it.
                Vector2 first = Vector2.zero;
                bool isFirst = true;

                foreach (var point in points)
                {
                    // don't make line from the first point
                    if (isFirst == true)
                    {
                        isFirst = false;
                    }
                    else
                    {
                        // return line 
                        yield return new Line
                        {
                            a = first,
                            b = point
                        };
                    }

                    // set current point as first
                    first = point;
                }
            }
        }

        /// <summary>
        /// Returns the first crossing in list order, not the nearest one; null when nothing crosses
        /// or there are fewer than two points.
        /// </summary>
        public Vector2? Intersection(Line lineToIntersect)
        {
            foreach (var line in lines)
            {
                if (Line.Intersect(line, lineToIntersect))
                {
                    return Line.GetIntersection(lineToIntersect, line);
                }
            }

            return null;
        }

        /// <summary>
        /// Calls to this method are removed when UNITY_EDITOR is not defined.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void DrawGizmo(Transform transform)
        {
            Color drawColor = Color.cyan;

            foreach (var line in lines)
            {
                Vector3 a = transform.TransformPoint(line.a);
                Vector3 b = transform.TransformPoint(line.b);

                Debug.DrawRay(a, b - a, drawColor);
            }
        }        

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void DrawGizmo(Transform transform, Line lineToIntersect)
        {
            Color drawColor = Color.cyan;
            Color coverColor = Color.blue;

            Vector3 a = transform.TransformPoint(lineToIntersect.a);
            Vector3 b = transform.TransformPoint(lineToIntersect.b);

            Debug.DrawRay(a, b - a, coverColor);

            // Added in world space after the transform, so the 0.1 cross arms are not scaled by
            // it.
            Vector3 offsetX = new Vector3(0.1f, 0);
            Vector3 offsetY = new Vector3(0, 0.1f);

            foreach (var line in lines)
            {
                a = transform.TransformPoint(line.a);
                b = transform.TransformPoint(line.b);

                if (Line.Intersect(lineToIntersect, line))
                {
                    Debug.DrawRay(a, b - a, Color.red);

                    Vector2 intersection = Line.GetIntersection(lineToIntersect, line);
                    Vector3 point = transform.TransformPoint(intersection);

                    Debug.DrawLine(point - offsetY, point + offsetY);
                    Debug.DrawLine(point - offsetX, point + offsetX);
                }
                else
                {
                    Debug.DrawRay(a, b - a, drawColor);
                }
            }

        }
    }
}
