/*
 * Each frame, places this object at a named Spine bone of a unit, measured from the unit's visual
 * root and mirrored on X when the unit faces left.
 */
using PrivoTro.DragonFire;
using UnityEngine;

public class AttachToBone : MonoBehaviour 
{
    private Unit unit;
    private string boneName;

    public void AttachToUnitBone(Unit _unit, string _boneName)
    {
        unit = _unit;
        boneName = _boneName;
    }


	void Update () 
    {
        // Nothing happens until AttachToUnitBone has supplied a bone name. The bone is looked up
        // again every frame.
        if (!string.IsNullOrEmpty(boneName))
        {
            Spine.Bone bone = unit.animationHandler.skeletonAnimation.skeleton.FindBone(boneName);

            if (bone != null)
            {

                Vector3 pos = unit.visualRoot.transform.position;
                pos.x += CheckAndFlipByDirection(bone.worldX,unit);
                pos.y += bone.worldY;

                transform.position = pos;
            }
        }
	}


    private float CheckAndFlipByDirection(float value, Unit unit)
    {
        if (unit.GetDirection() == Direction.Left)
        {
            return -value;
        }
        return value;
    }
}
