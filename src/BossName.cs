/*
 * Holds a boss name text and two optional callbacks. OnAnimationFinished destroys the banner and
 * then calls its callback, while OnAnimationNameDisappear only calls its own.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class BossName : MonoBehaviour
	{
		public DragonFireText          nameText;
		public Animator                animator;

		private System.Action          callbackFinished;
		private System.Action          callbackDisappear;

		public void SetName(string name)
		{
			nameText.Text = name;
		}

		public void SetCallbackFinished(System.Action what)
		{
			callbackFinished = what;
		}

		public void SetCallbackDisappear(System.Action what)
		{
			callbackDisappear = what;
		}

		private void OnAnimationFinished()
		{
			// Destroy takes effect at the end of the frame, so the callback below still runs.
			Destroy(gameObject);

			if(callbackFinished != null)
			{
				callbackFinished();
			}
		}

		private void OnAnimationNameDisappear()
		{
			if(callbackDisappear != null)
			{
				callbackDisappear();
			}
		}
	}
}
