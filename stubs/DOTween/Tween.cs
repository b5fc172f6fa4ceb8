// Stand-in for DOTween's Tween and Tweener: the timeline of one tween (delay, loops, ease), its callbacks, completion and kill.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal object id;
		internal object target;
		internal bool isIndependentUpdate;
		internal bool autoKill = true;
		internal float delay;
		internal float duration;
		internal int easeSegments;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease easeType;
		internal AnimationCurve easeCurve;
		internal TweenCallback onStart;
		internal TweenCallback onUpdate;
		internal TweenCallback onStepComplete;
		internal TweenCallback onComplete;
		internal TweenCallback onKill;
		internal TweenCallback<int> onWaypointChange;
		internal Sequence sequenceParent;
		internal bool active = true;
		internal bool started;
		internal bool isComplete;
		internal float position;
		internal int completedLoops;

		internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; } }

		internal Tween Root { get { Tween t = this; while (t.sequenceParent != null) { t = t.sequenceParent; } return t; } }

		internal virtual void Startup()
		{
		}

		internal abstract void Apply(float eased, int loop);

		internal virtual bool TargetMissing()
		{
			UnityEngine.Object o = target as UnityEngine.Object;
			return !ReferenceEquals(o, null) && o == null;
		}

		/// Moves the tween to a time counted from its creation (delay included), applies the value and fires the callbacks passed.
		internal void Goto(float to, bool withCallbacks)
		{
			bool forward = to >= position;
			position = to;
			if (to < delay && !started)
			{
				return;
			}
			if (!started)
			{
				started = true;
				if (!Guard(Startup))
				{
					return;
				}
				if (withCallbacks && !Fire(onStart))
				{
					return;
				}
			}
			float full = FullDuration;
			float local = Math.Max(0f, Math.Min(to, full) - delay);
			int done, loop;
			float fraction;
			if (duration <= 0f)
			{
				done = Math.Max(1, loops);
				loop = done - 1;
				fraction = 1f;
			}
			else
			{
				done = (int)(local / duration);
				if (loops >= 0 && done >= loops)
				{
					done = loops;
					loop = loops - 1;
					fraction = 1f;
				}
				else
				{
					loop = done;
					fraction = (local - done * duration) / duration;
				}
			}
			int previous = completedLoops;
			completedLoops = done;
			if (forward && loop > previous)
			{
				if (!Render(1f, previous))
				{
					return;
				}
				for (; previous < loop; previous++)
				{
					if (withCallbacks && !Fire(onStepComplete))
					{
						return;
					}
				}
			}
			if (!Render(fraction, loop) || (withCallbacks && !Fire(onUpdate)))
			{
				return;
			}
			for (; withCallbacks && forward && previous < done; previous++)
			{
				if (!Fire(onStepComplete))
				{
					return;
				}
			}
			bool reachedEnd = to >= full;
			if (reachedEnd && !isComplete)
			{
				isComplete = true;
				if (withCallbacks)
				{
					Fire(onComplete);
				}
			}
			else if (!reachedEnd)
			{
				isComplete = false;
			}
		}

		/// Applies the value at a fraction of one loop: mirrored on the way back of a yoyo, eased (per segment when the tween has segments).
		private bool Render(float fraction, int loop)
		{
			if (loopType == LoopType.Yoyo && loop % 2 == 1)
			{
				fraction = 1f - fraction;
			}
			float eased = Ease(fraction);
			if (easeSegments > 0)
			{
				int segment = Math.Min(easeSegments - 1, (int)(fraction * easeSegments));
				eased = (segment + Ease(fraction * easeSegments - segment)) / easeSegments;
			}
			return Guard(() => Apply(eased, loop));
		}

		private float Ease(float fraction)
		{
			return easeCurve != null ? EaseCurves.Evaluate(easeCurve, fraction) : EaseCurves.Evaluate(easeType, fraction);
		}

		/// Calls a callback; an exception is logged and the tween goes on. Returns whether the tween is still alive.
		internal bool Fire(TweenCallback callback)
		{
			if (callback != null)
			{
				try
				{
					callback();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return active;
		}

		internal bool Fire(TweenCallback<int> callback, int value)
		{
			return Fire(callback == null ? (TweenCallback)null : () => callback(value));
		}

		/// Runs a step that touches the animated value; if it throws (its object is gone), the whole tween is killed.
		private bool Guard(Action step)
		{
			try
			{
				step();
			}
			catch (Exception e)
			{
				Debug.LogWarning("DOTween: a tween's target threw and the tween was killed: " + e.Message);
				Root.KillNow();
			}
			return active;
		}

		internal void CompleteNow()
		{
			if (!active || sequenceParent != null || loops < 0)
			{
				return;
			}
			if (!isComplete)
			{
				Goto(FullDuration, true);
			}
			if (active && autoKill)
			{
				KillNow();
			}
		}

		internal virtual void KillNow()
		{
			if (!active)
			{
				return;
			}
			active = false;
			Fire(onKill);
		}
	}

	public abstract class Tweener : Tween
	{
		internal virtual void ApplyFrom()
		{
		}
	}

	/// A tween of one value read and written through a getter and a setter, interpolated by the given function.
	internal sealed class TweenerCore<T> : Tweener
	{
		private readonly DOGetter<T> getter;
		private readonly DOSetter<T> setter;
		private readonly Func<T, T, float, T> lerp;
		private T startValue;
		private T endValue;
		private bool fromApplied;

		internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.lerp = lerp;
			easeType = Ease.OutQuad;
		}

		internal override void Startup()
		{
			if (!fromApplied)
			{
				startValue = getter();
			}
		}

		internal override void ApplyFrom()
		{
			T current = getter();
			startValue = endValue;
			endValue = current;
			fromApplied = true;
			setter(startValue);
		}

		internal override void Apply(float eased, int loop)
		{
			setter(lerp(startValue, endValue, loopType == LoopType.Incremental ? eased + loop : eased));
		}
	}
}
