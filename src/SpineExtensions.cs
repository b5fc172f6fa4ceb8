/*
 * Converts a Spine bone's worldX and worldY, taken at z 0, into Unity world space through the
 * given transform.
 */
using UnityEngine;
using DG.Tweening;

public static class SpineExtensions
{
    public static Vector3 GetWorldPosition(this Spine.Bone bone, Transform parentTransform)
    {
        return parentTransform.TransformPoint(new Vector3(bone.worldX, bone.worldY));
    }
}
