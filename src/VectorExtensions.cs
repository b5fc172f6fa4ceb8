/*
 * Vector helpers: dropping a component, taking per-component reciprocals and rotating a 2D vector
 * about the z axis.
 */
using UnityEngine;

public static class VectorExtensions
{
    public static Vector2 XZ(this Vector3 v)
    {
        return new Vector2(v.x, v.z);
    }
    public static Vector2 XY(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }
    /// <summary>
    /// A zero component yields infinity under float division.
    /// </summary>
    public static Vector2 Inverse(this Vector2 v)
    {
        return new Vector2(1 / v.x, 1 / v.y);
    }
    public static Vector3 Inverse(this Vector3 v)
    {
        return new Vector3(1 / v.x, 1 / v.y, 1 / v.z);
    }
    /// <summary>
    /// Positive angles rotate counterclockwise, so (1,0) rotated by 90 gives about (0,1); the z of
    /// the Vector3 result is dropped.
    /// </summary>
    public static Vector2 RotateByDegrees(this Vector2 v, float degrees)
    {
        return Quaternion.Euler(0f, 0f, degrees) * (Vector3)v;
    }
}
