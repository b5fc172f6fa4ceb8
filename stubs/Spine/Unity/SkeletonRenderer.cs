// Stand-in for Spine's SkeletonRenderer: the component that builds a Skeleton from its SkeletonDataAsset; nothing is drawn. The game names it without a namespace import, so it is global.
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

public partial class SkeletonRenderer : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;
	public string initialSkinName;
	public Skeleton skeleton;
	internal bool valid;
	internal readonly List<SkeletonUtilityBone> utilityBones = new List<SkeletonUtilityBone>();

	public Skeleton Skeleton { get { return skeleton; } }

	public virtual void Awake()
	{
		Reset();
	}

	/// <summary>
	/// Builds a new skeleton in its setup pose, with initialSkinName applied if the data has that
	/// skin. Without data the renderer stays invalid and skeleton is null.
	/// </summary>
	public virtual void Reset()
	{
		skeleton = null;
		valid = false;
		if (skeletonDataAsset == null)
		{
			return;
		}
		skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData());
		if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default")
		{
			Skin skin = skeleton.Data.FindSkin(initialSkinName);
			if (skin != null)
			{
				skeleton.SetSkin(skin);
			}
		}
		valid = true;
	}

	public virtual void LateUpdate()
	{
		if (valid)
		{
			skeleton.UpdateWorldTransform();
		}
	}

	/// <summary>
	/// Override bones write their transforms into the pose before the world transform is
	/// computed; follow bones read the result afterwards.
	/// </summary>
	internal void UpdateWorld()
	{
		foreach (SkeletonUtilityBone bone in utilityBones.ToArray())
		{
			bone.Sync(skeleton, true);
		}
		skeleton.UpdateWorldTransform();
		foreach (SkeletonUtilityBone bone in utilityBones.ToArray())
		{
			bone.Sync(skeleton, false);
		}
	}
}
