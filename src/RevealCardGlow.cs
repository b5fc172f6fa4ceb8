/*
 * Fades the Image on this object from full to zero alpha over about one second, once on Start and
 * again whenever FadeOutGlow is called with a delay.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class RevealCardGlow : MonoBehaviour {

	private Image glowImage;
	float delay;

	void Start () {
		glowImage = GetComponent<Image>();
		FadeOutGlow(0);
	}

	public void FadeOutGlow(float _delay) {
		delay = _delay;
		StartCoroutine(FadeOutGlow());
	}

	IEnumerator FadeOutGlow() {
		yield return new WaitForSeconds(delay);

		float timer = 0f;

		while (timer <= 1f) {
			float targetAplha = 1f - 1f * timer;
			var color = glowImage.color;
			color.a = targetAplha;
			glowImage.color = color;
			timer += Time.deltaTime;
			yield return null;
		}
	}
}
