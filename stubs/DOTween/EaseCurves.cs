// Stand-in for DOTween's easing math: each family's In curve, with Out and InOut derived from it, and eases from an AnimationCurve.
using System;
using UnityEngine;

namespace DG.Tweening
{
	internal static class EaseCurves
	{
		private const float BackOvershoot = 1.70158f;

		internal static float Evaluate(Ease ease, float t)
		{
			if (ease == Ease.Unset)
			{
				ease = Ease.OutQuad;
			}
			if (ease == Ease.Linear)
			{
				return t;
			}
			int index = (int)ease - (int)Ease.InSine;
			int family = index / 3;
			switch (index % 3)
			{
				case 0:
					return In(family, t);
				case 1:
					return 1f - In(family, 1f - t);
				default:
					return t < 0.5f ? In(family, 2f * t) * 0.5f : 1f - In(family, 2f - 2f * t) * 0.5f;
			}
		}

		internal static float Evaluate(AnimationCurve curve, float t)
		{
			int n = curve.length;
			return n == 0 ? t : curve.Evaluate(t * curve[n - 1].time);
		}

		private static float In(int family, float t)
		{
			switch (family)
			{
				case 0:
					return 1f - (float)Math.Cos(t * Math.PI * 0.5);
				case 1:
				case 2:
				case 3:
				case 4:
					return (float)Math.Pow(t, family + 1);
				case 5:
					return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * t - 10.0);
				case 6:
					return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
				case 7:
					return t <= 0f ? 0f : t >= 1f ? 1f : (float)(-Math.Pow(2.0, 10.0 * t - 10.0) * Math.Sin((10.0 * t - 10.75) * (2.0 * Math.PI / 3.0)));
				case 8:
					return (BackOvershoot + 1f) * t * t * t - BackOvershoot * t * t;
				default:
					return 1f - BounceOut(1f - t);
			}
		}

		private static float BounceOut(float t)
		{
			const float n = 7.5625f, d = 2.75f;
			if (t < 1f / d)
			{
				return n * t * t;
			}
			if (t < 2f / d)
			{
				t -= 1.5f / d;
				return n * t * t + 0.75f;
			}
			if (t < 2.5f / d)
			{
				t -= 2.25f / d;
				return n * t * t + 0.9375f;
			}
			t -= 2.625f / d;
			return n * t * t + 0.984375f;
		}
	}
}
