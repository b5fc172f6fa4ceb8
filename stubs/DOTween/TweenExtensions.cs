// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions: chained settings and callbacks, and control of a running tween.
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.easeType = ease;
			t.easeCurve = null;
			return t;
		}

		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
		{
			t.easeCurve = animCurve;
			return t;
		}

		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			t.isIndependentUpdate = isIndependentUpdate;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (!t.started)
			{
				t.delay = delay;
			}
			return t;
		}

		public static T SetId<T>(this T t, object id) where T : Tween
		{
			t.id = id;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			if (!t.started)
			{
				t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
				t.loopType = loopType;
			}
			return t;
		}

		/// Turns the tween into one that jumps to the given value now and animates back to the current one.
		public static T From<T>(this T t) where T : Tweener
		{
			if (t.active && !t.started)
			{
				t.ApplyFrom();
			}
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onStart = action;
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onUpdate = action;
			return t;
		}

		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onStepComplete = action;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onKill = action;
			return t;
		}

		public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tween
		{
			t.onWaypointChange = action;
			return t;
		}
	}

	public static class TweenExtensions
	{
		/// <summary>
		/// A null tween is no tween to kill, as DOTween takes it.
		/// </summary>
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t != null && t.sequenceParent == null)
			{
				DOTween.Stop(t, complete);
			}
		}

		/// <summary>
		/// A null tween throws here, while DOTween just returns.
		/// </summary>
		public static void Complete(this Tween t)
		{
			t.CompleteNow();
		}

		public static bool IsActive(this Tween t)
		{
			// A null tween throws here, while DOTween's IsActive returns false for it.
			return t.active;
		}

		public static bool IsPlaying(this Tween t)
		{
			return t.active && !t.isComplete;
		}

		public static CustomYieldInstruction WaitForCompletion(this Tween t)
		{
			return new WaitForTweenCompletion(t);
		}

		private sealed class WaitForTweenCompletion : CustomYieldInstruction
		{
			private readonly Tween tween;

			public WaitForTweenCompletion(Tween tween)
			{
				this.tween = tween;
			}

			public override bool keepWaiting { get { return tween.active && !tween.isComplete; } }
		}
	}
}
