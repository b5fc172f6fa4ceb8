// Stand-in for DOTween's UI shortcuts: color and fade tweens on a Graphic, fill tweens on an Image.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensionsUI
	{
		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			return DOTween.Make(() => target.color, c => target.color = c, endValue, duration, ShortcutExtensions.LerpColor, target);
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return DOTween.Make(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration, ShortcutExtensions.LerpFloat, target);
		}

		public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		{
			return DOTween.Make(() => target.fillAmount, f => target.fillAmount = f, Mathf.Clamp01(endValue), duration, ShortcutExtensions.LerpFloat, target);
		}
	}
}
