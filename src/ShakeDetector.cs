using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Raises OnShake every frame the device's acceleration jumps away from its smoothed value by more
	/// than the threshold (in g).
	/// </summary>
	public class ShakeDetector : OnDemandSingletonMonoBehaviour<ShakeDetector>
	{
		protected override bool DestroyOnLoad { get { return false; } }

		public float threshold = 2f;
		/// <summary> Seconds over which the resting acceleration is averaged.</summary>
		public float smoothingTime = 1f;

		public event Action OnShake;

		private Vector3 smoothed;

		private void Start()
		{
			smoothed = Input.acceleration;
		}

		private void Update()
		{
			Vector3 acceleration = Input.acceleration;
			smoothed = Vector3.Lerp(smoothed, acceleration, Time.deltaTime / smoothingTime);
			if ((acceleration - smoothed).sqrMagnitude >= threshold * threshold && OnShake != null)
			{
				OnShake();
			}
		}
	}
}
