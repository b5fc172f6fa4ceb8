// Stand-in for DOTween's static entry point and its hidden updater: creates tweens and sequences, kills them, and advances them once per engine frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();
		private static DOTweenComponent updater;

		internal static T Add<T>(T t) where T : Tween
		{
			if (updater == null)
			{
				tweens.Clear();
				GameObject go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				updater = go.AddComponent<DOTweenComponent>();
			}
			tweens.Add(t);
			return t;
		}

		internal static TweenerCore<T> Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, object target)
		{
			TweenerCore<T> t = new TweenerCore<T>(getter, setter, endValue, duration, lerp);
			t.target = target;
			return Add(t);
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Make(getter, setter, endValue, duration, ShortcutExtensions.LerpFloat, null);
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Make(getter, setter, endValue, duration, ShortcutExtensions.LerpColor, null);
		}

		public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			return Make(() => getter().a, a => { Color c = getter(); c.a = a; setter(c); }, endValue, duration, ShortcutExtensions.LerpFloat, null);
		}

		public static Sequence Sequence()
		{
			return Add(new Sequence());
		}

		public static int Kill(object targetOrId, bool complete = false)
		{
			int count = 0;
			foreach (Tween t in tweens.ToArray())
			{
				if (t.active && t.sequenceParent == null && (Equals(t.id, targetOrId) || Equals(t.target, targetOrId)))
				{
					count++;
					Stop(t, complete);
				}
			}
			return count;
		}

		public static int KillAll(bool complete = false)
		{
			int count = 0;
			foreach (Tween t in tweens.ToArray())
			{
				if (t.active && t.sequenceParent == null)
				{
					count++;
					Stop(t, complete);
				}
			}
			return count;
		}

		internal static void Stop(Tween t, bool complete)
		{
			if (complete)
			{
				t.CompleteNow();
			}
			t.KillNow();
		}

		internal static void Update()
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (!t.active || t.sequenceParent != null || t.isComplete)
				{
					continue;
				}
				if (t.TargetMissing())
				{
					t.KillNow();
					continue;
				}
				t.Goto(t.position + (t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime), true);
				if (t.active && t.isComplete && t.autoKill)
				{
					t.KillNow();
				}
			}
			tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
		}
	}

	internal sealed class DOTweenComponent : MonoBehaviour
	{
		private void Update()
		{
			DOTween.Update();
		}

		private void OnDestroy()
		{
			DOTween.tweens.Clear();
		}
	}

	public static class DOVirtual
	{
		public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType)
		{
			return from + (to - from) * EaseCurves.Evaluate(easeType, lifetimePercentage);
		}
	}
}
