// Stand-in for DOTween's shortcuts on rendering types: a Material's colors and a Camera's field of view.
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensionsRendering
	{
		public static Tweener DOColor(this Material target, Color endValue, float duration)
		{
			return DOTween.Make(() => target.color, c => target.color = c, endValue, duration, ShortcutExtensions.LerpColor, target);
		}

		public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
		{
			return DOTween.Make(() => target.GetColor(property), c => target.SetColor(property, c), endValue, duration, ShortcutExtensions.LerpColor, target);
		}

		public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
		{
			return DOTween.Make(() => target.fieldOfView, f => target.fieldOfView = f, endValue, duration, ShortcutExtensions.LerpFloat, target);
		}
	}
}
