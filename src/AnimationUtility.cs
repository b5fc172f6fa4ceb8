using DG.Tweening;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Shared tween shortcuts for UI feedback.
	/// </summary>
	public static class AnimationUtility
	{
		/// <summary> Punches the scale by the given amount on every axis and settles back where it was.</summary>
		public static Tweener PunchScale(this Transform target, float delay = 0f, float punch = 0.2f, float duration = 0.5f, TweenCallback onComplete = null)
		{
			return target.DOPunchScale(Vector3.one * punch, duration).SetDelay(delay).OnComplete(onComplete);
		}

		/// <summary> Grows from nothing to full size with an overshoot.</summary>
		public static Tweener PunchScaleIn(Transform target, float delay, float duration = 0.5f)
		{
			target.localScale = Vector3.zero;
			return target.DOScale(Vector3.one, duration).SetEase(Ease.OutBack).SetDelay(delay);
		}

		public static Tweener ShakePosition(Transform target, float duration, float strength, int vibrato)
		{
			return target.DOShakePosition(duration, strength, vibrato);
		}

		/// <summary> Jumps to to + delta at once, then after the delay slides back to to.</summary>
		public static Sequence MoveLocalToFromDelta(Transform target, Vector3 delta, Vector3 to, float delay, float duration)
		{
			target.localPosition = to + delta;
			return DOTween.Sequence().AppendInterval(delay).Append(target.DOLocalMove(to, duration));
		}
	}
}
