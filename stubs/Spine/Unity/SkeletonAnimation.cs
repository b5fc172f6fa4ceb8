// Stand-in for Spine's SkeletonAnimation: a SkeletonRenderer with an AnimationState on track 0 that each frame's Update advances and applies. Global, as the game names it without a namespace import.
using Spine;
using UnityEngine;

public class SkeletonAnimation : SkeletonRenderer
{
	public Spine.AnimationState state;
	public bool loop;
	public float timeScale = 1f;
	[SerializeField]
	private string _animationName;

	/// <summary>
	/// The name kept for track 0. Setting a different one plays it at once (an empty one clears
	/// the track); an unknown name throws ArgumentException and keeps the old one.
	/// </summary>
	public string AnimationName
	{
		get { return _animationName; }
		set
		{
			if (value == _animationName)
			{
				return;
			}
			if (valid)
			{
				if (string.IsNullOrEmpty(value))
				{
					state.ClearTrack(0);
				}
				else
				{
					state.SetAnimation(0, value, loop);
				}
			}
			_animationName = value;
		}
	}

	/// <summary>
	/// Rebuilds the skeleton and gives it a new AnimationState, so handlers added to the old one
	/// no longer fire. Track 0 starts AnimationName if the data has it.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		state = null;
		if (!valid)
		{
			return;
		}
		state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData());
		if (!string.IsNullOrEmpty(_animationName) && skeleton.Data.FindAnimation(_animationName) != null)
		{
			state.SetAnimation(0, _animationName, loop);
		}
	}

	public virtual void Update()
	{
		Update(Time.deltaTime);
	}

	public virtual void Update(float deltaTime)
	{
		if (!valid)
		{
			return;
		}
		deltaTime *= timeScale;
		skeleton.Update(deltaTime);
		state.Update(deltaTime);
		if (valid && state != null)
		{
			state.Apply(skeleton);
			UpdateWorld();
		}
	}
}
