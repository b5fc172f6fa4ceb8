// Stand-in for DOTween's ShortcutExtensions on Transform: move, scale, rotate, punch, shake and path tweens.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		internal static readonly Func<float, float, float, float> LerpFloat = (a, b, k) => a + (b - a) * k;
		internal static readonly Func<Vector3, Vector3, float, Vector3> LerpVector = (a, b, k) => a + (b - a) * k;
		internal static readonly Func<Color, Color, float, Color> LerpColor = (a, b, k) => a + (b - a) * k;

		private static Func<Vector3, Vector3, float, Vector3> VectorLerp(bool snapping)
		{
			return snapping ? (a, b, k) => Snap(LerpVector(a, b, k)) : LerpVector;
		}

		private static Func<float, float, float, float> FloatLerp(bool snapping)
		{
			return snapping ? (a, b, k) => Mathf.Round(LerpFloat(a, b, k)) : LerpFloat;
		}

		private static Vector3 Snap(Vector3 v)
		{
			return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.Make(() => target.position, v => target.position = v, endValue, duration, VectorLerp(snapping), target);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.Make(() => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration, FloatLerp(snapping), target);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.Make(() => target.localPosition, v => target.localPosition = v, endValue, duration, VectorLerp(snapping), target);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.Make(() => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, FloatLerp(snapping), target);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Make(() => target.localScale, v => target.localScale = v, endValue, duration, LerpVector, target);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, false, endValue, duration, mode);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, true, endValue, duration, mode);
		}

		private static Tweener Rotate(Transform target, bool local, Vector3 endValue, float duration, RotateMode mode)
		{
			DOGetter<Quaternion> getter = () => local ? target.localRotation : target.rotation;
			DOSetter<Quaternion> setter = q => { if (local) { target.localRotation = q; } else { target.rotation = q; } };
			if (mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd)
			{
				Func<Quaternion, Quaternion, float, Quaternion> add = mode == RotateMode.LocalAxisAdd
					? (Func<Quaternion, Quaternion, float, Quaternion>)((s, e, k) => s * Quaternion.Euler(endValue * k))
					: (s, e, k) => Quaternion.Euler(endValue * k) * s;
				return DOTween.Make(getter, setter, Quaternion.identity, duration, add, target);
			}
			bool shortest = mode == RotateMode.Fast;
			return DOTween.Make(() => getter().eulerAngles, v => setter(Quaternion.Euler(v)), endValue, duration, (s, e, k) =>
			{
				Vector3 change = e - s;
				if (shortest)
				{
					change = new Vector3(DeltaAngle(s.x, e.x), DeltaAngle(s.y, e.y), DeltaAngle(s.z, e.z));
				}
				return s + change * k;
			}, target);
		}

		private static float DeltaAngle(float from, float to)
		{
			float d = (to - from) % 360f;
			return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
		}

		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			return Punch(() => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity, false, target);
		}

		public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
		{
			return Punch(() => target.localPosition, v => target.localPosition = v, punch, duration, vibrato, elasticity, snapping, target);
		}

		/// Swings toward the punch and back past the start (by elasticity), each swing smaller, ending at the start value.
		private static Tweener Punch(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 punch, float duration, int vibrato, float elasticity, bool snapping, Transform target)
		{
			int swings = Math.Max(2, (int)(vibrato * duration));
			Vector3[] offsets = new Vector3[swings + 1];
			for (int i = 1; i < swings; i++)
			{
				float amplitude = (float)(swings - i + 1) / swings;
				offsets[i] = punch * (i % 2 == 1 ? amplitude : -amplitude * Mathf.Clamp01(elasticity));
			}
			return Offsets(getter, setter, offsets, duration, snapping, target);
		}

		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			int shakes = Math.Max(2, (int)(vibrato * duration));
			Vector3[] offsets = new Vector3[shakes + 1];
			Vector3 dir = RandomDirection();
			for (int i = 1; i < shakes; i++)
			{
				offsets[i] = dir * (strength * (fadeOut ? (float)(shakes - i + 1) / shakes : 1f));
				dir = Quaternion.AngleAxis(UnityEngine.Random.Range(-randomness, randomness), RandomDirection()) * -dir;
			}
			return Offsets(() => target.localPosition, v => target.localPosition = v, offsets, duration, snapping, target);
		}

		/// Moves the value through start + each offset in turn, one eased segment per offset.
		private static Tweener Offsets(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3[] offsets, float duration, bool snapping, Transform target)
		{
			int segments = offsets.Length - 1;
			Tweener t = DOTween.Make(getter, setter, Vector3.zero, duration, (s, e, k) =>
			{
				float at = Mathf.Clamp(k * segments, 0f, segments);
				int i = Math.Min(segments - 1, (int)at);
				Vector3 v = s + LerpVector(offsets[i], offsets[i + 1], at - i);
				return snapping ? Snap(v) : v;
			}, target);
			t.easeSegments = segments;
			return t;
		}

		private static Vector3 RandomDirection()
		{
			Vector3 v;
			do
			{
				v = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
			}
			while (v.sqrMagnitude < 0.01f || v.sqrMagnitude > 1f);
			return v.normalized;
		}

		public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			// This stub ignores pathMode and gizmoColor. DOTween uses them only for look-at
			// orientation and scene-view gizmos.
			PathTweener t = new PathTweener(target, path, pathType, resolution);
			t.duration = duration;
			return DOTween.Add(t);
		}
	}
}
