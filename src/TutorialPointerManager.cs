using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Moves the tutorial's pointing finger through the elements of the active pointer step: after
	/// the step's first wait each element is pointed at for its duration, then the sequence starts
	/// again after the wait between sequences. An element with no duration is pointed at until the
	/// step changes.
	/// </summary>
	public class TutorialPointerManager : SingletonMonoBehaviour<TutorialPointerManager>
	{
		public RectTransform pointer;

		private TutorialPointyFingerDef activeDef;
		private int elementIndex;
		private float timeLeft;

		public bool isTutorialPointerActive
		{
			get { return activeDef != null; }
		}

		public void SetTo(TutorialPointyFingerDef def)
		{
			activeDef = def;
			elementIndex = -1;
			timeLeft = def.waitBeforeSequence;
			UpdatePointer();
		}

		public void Reset()
		{
			activeDef = null;
			pointer.gameObject.SetActive(false);
		}

		/// <summary>
		/// The element pointed at now, or null between sequences or without a pointer step.
		/// </summary>
		public PointyFingerElement GetActiveDef()
		{
			if (activeDef == null || elementIndex < 0 || elementIndex >= activeDef.elements.Length)
				return null;

			return activeDef.elements[elementIndex];
		}

		private void Update()
		{
			if (activeDef == null)
				return;

			PointyFingerElement element = GetActiveDef();
			if (element == null || element.duration > 0f)
			{
				timeLeft -= Time.deltaTime;
			}

			if (timeLeft <= 0f)
			{
				elementIndex++;
				if (elementIndex >= activeDef.elements.Length)
				{
					elementIndex = -1;
					timeLeft = activeDef.waitBetweenSequences;
				}
				else
				{
					timeLeft = activeDef.elements[elementIndex].duration;
				}
			}
			UpdatePointer();
		}

		private void UpdatePointer()
		{
			PointyFingerElement element = GetActiveDef();
			bool show = element != null && activeDef.activeInCurrentMenuState() && element.GetObject() != null;
			pointer.gameObject.SetActive(show);
			if (show)
			{
				Vector3 position = element.GetViewportPosition();
				pointer.anchorMin = position;
				pointer.anchorMax = position;
			}
		}
	}
}
