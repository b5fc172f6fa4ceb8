using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The particles around the popup's card during a level-up.
	/// </summary>
	public class CardPopupParticles : MonoBehaviour
	{
		public ParticleSystem[] particles = new ParticleSystem[0];
		public float fadeOutTime = 1f;

		public void Show()
		{
			gameObject.SetActive(true);
			foreach (ParticleSystem system in particles)
			{
				system.Play();
			}
		}

		/// <summary>
		/// Stops emitting and ends once the particles still flying have faded.
		/// </summary>
		public IEnumerator Hide()
		{
			Hide(fadeOutTime);
			yield return new WaitForSeconds(fadeOutTime);
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Stops emitting; with no time left for fading the particles go at once.
		/// </summary>
		public void Hide(float fadeTime)
		{
			foreach (ParticleSystem system in particles)
			{
				system.Stop();
			}
			if (fadeTime <= 0f)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
