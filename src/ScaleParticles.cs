using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Makes the emitters of an effect follow the effect's scale, which particle systems do not
	/// take from their transform. The first call records the authored emitter sizes.
	/// </summary>
	public class ScaleParticles : MonoBehaviour
	{
		private ParticleSystem[] particles;
		private float[] baseRadii;

		public void UpdateScale()
		{
			if (particles == null)
			{
				particles = GetComponentsInChildren<ParticleSystem>();
				baseRadii = particles.Select(system => system.shape.radius).ToArray();
			}

			float scale = transform.localScale.x;
			for (int i = 0; i < particles.Length; i++)
			{
				ParticleSystem.ShapeModule shape = particles[i].shape;
				shape.radius = baseRadii[i] * scale;
			}
		}
	}
}
