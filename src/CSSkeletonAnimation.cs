/*
 * Extends Spine's SkeletonAnimation so it advances on unscaled time, which keeps characters
 * animating when the time scale changes, and adds helpers that reset, stop or play track 0.
 */
using UnityEngine;
using Spine.Unity;

namespace PrivoTro.DragonFire
{
	public class CSSkeletonAnimation : SkeletonAnimation
	{
		[ContextMenu("Update Component")]
		public void UpdateComponent()
		{
			Reset();
			AnimationName = "Idle_Down";
		}

		public override void Update()
		{
			base.Update(Time.unscaledDeltaTime);
		}

		public void StopAnimation()
		{
			this.Reset();
			this.state.ClearTrack(0);
		}

		public void PlayAnimation()
		{
			this.Reset();
			if(this.AnimationName != null && this.AnimationName.Length > 0)
				this.state.SetAnimation(0, this.AnimationName, this.loop);
		}
	}
}
