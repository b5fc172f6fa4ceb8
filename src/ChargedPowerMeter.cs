/*
 * Each frame shows charge as the meter fill, clamped to 0..1, and turns the sparkle container
 * about the y axis by charge × 360 + 90 degrees, so the sparkles follow the end of the fill. The
 * sparkles are hidden at zero charge and stop emitting at full charge.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class ChargedPowerMeter : MonoBehaviour
	{
		public Image meter;

		public float charge;

		public ParticleSystem meterEndSparklesContainer;

		public ParticleSystem meterEndSparkles;

		private void OnEnable()
		{
			this.meter.fillAmount = 0f;
		}
		void Update()
		{
			if (this.meter != null)
			{
				this.meter.fillAmount = Mathf.Clamp01(charge);
			}

			if (charge == 0f)
			{
				this.meterEndSparkles.gameObject.SetActive(false);
			}
			else
			{
				this.meterEndSparkles.gameObject.SetActive(true);
				if (this.meterEndSparkles != null)
				{
					ParticleSystem.EmissionModule emissionModule = meterEndSparkles.emission;
					emissionModule.enabled = charge < 1;
				}
			}

			if (meterEndSparklesContainer != null)
			{
				// Example: a charge of 0.25 gives 0.25 × 360 + 90 = 180 degrees.
				meterEndSparklesContainer.transform.rotation = Quaternion.AngleAxis((charge * 360f) + 90f, Vector3.up);
			}
		}
	}
}
