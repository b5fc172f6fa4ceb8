using DG.Tweening;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The pop an improved value gets when it goes up: a quick scale punch that settles back.
	/// </summary>
	public static class LevelUpAnimation
	{
		public const float Punch = 0.3f;
		public const float Duration = 0.4f;

		public static void LevelUpEffect(Transform target)
		{
			target.PunchScale(0f, Punch, Duration);
		}
	}
}
