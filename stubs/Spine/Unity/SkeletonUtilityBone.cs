// Stand-in for Spine's SkeletonUtilityBone: a GameObject under a skeleton that follows one bone's local pose or overrides it with its own transform. Global, as the game names it without a namespace import.
using Spine;
using UnityEngine;

public class SkeletonUtilityBone : MonoBehaviour
{
	public enum Mode
	{
		Follow,
		Override
	}

	public string boneName;
	public Mode mode;
	public bool position, rotation, scale;
	private SkeletonRenderer owner;
	private Bone bone;

	private void OnEnable()
	{
		owner = GetComponentInParent<SkeletonRenderer>();
		if (owner != null)
		{
			owner.utilityBones.Add(this);
		}
	}

	private void OnDisable()
	{
		if (owner != null)
		{
			owner.utilityBones.Remove(this);
		}
	}

	/// <summary>
	/// Only the parts switched on (position, rotation, scale) are copied: from the bone to the
	/// transform in Follow mode, from the transform to the bone in Override mode.
	/// </summary>
	internal void Sync(Skeleton skeleton, bool overridePass)
	{
		if (overridePass != (mode == Mode.Override))
		{
			return;
		}
		if (bone == null || bone.skeleton != skeleton)
		{
			bone = skeleton.FindBone(boneName);
			if (bone == null)
			{
				return;
			}
		}
		Transform t = transform;
		if (overridePass)
		{
			if (position)
			{
				bone.x = t.localPosition.x;
				bone.y = t.localPosition.y;
			}
			if (rotation)
			{
				bone.rotation = t.localRotation.eulerAngles.z;
			}
			if (scale)
			{
				bone.scaleX = t.localScale.x;
				bone.scaleY = t.localScale.y;
			}
			return;
		}
		if (position)
		{
			t.localPosition = new Vector3(bone.x, bone.y, t.localPosition.z);
		}
		if (rotation)
		{
			t.localRotation = Quaternion.Euler(0f, 0f, bone.rotation);
		}
		if (scale)
		{
			t.localScale = new Vector3(bone.scaleX, bone.scaleY, t.localScale.z);
		}
	}
}
