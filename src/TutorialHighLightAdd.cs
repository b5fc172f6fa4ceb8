/*
 * Adds overlay highlights for its elements under one id, or removes them when enable is false.
 * With autoDisableByInput, input is unlocked for the step and restored on Finish, a background
 * click removes the highlights, and the step waits for that click before it exits.
 */
using UnityEngine;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public class TutorialHighlightAddDef : TutorialDef
	{
		public string id;
		public string activeInMenuState;
		
		public HighlightElement[] elements;
		private bool inputLockTemp;
		private bool ended;
		public bool enable = true;
		public bool autoDisableByInput = true;

		public override void Reset() {
			base.Reset();
			ended = false;
		}

		protected override void ActivateInstantly()
		{
			if(autoDisableByInput) {
				inputLockTemp = TutorialInputLock.inputLocked;
				TutorialInputLock.inputLocked = false;
			}

			
			if (enable)
			{	
				foreach (var element in elements)
				{
					// An empty menu state name is passed as null.
					string activeInMenu = !string.IsNullOrEmpty(activeInMenuState) ? activeInMenuState : null;
					SingletonMonoBehaviour<TutorialOverlayHighlightManager>.Instance.AddHighlight(id, element, activeInMenu);
				}

				if (autoDisableByInput) {
					TutorialOverlayHighlightManager.OnHighlightBackgroundClick += removeHighlights;

					var exitReq = new DelegateRequirement(Ended);
					exitRequirements.Add(exitReq);
				}
			} else {
				removeHighlights();
			}
		}
		
		/// <summary>
		/// Unsubscribes itself, so one background click ends the step; Reset clears ended for the
		/// next run.
		/// </summary>
		private void removeHighlights() {
			SingletonMonoBehaviour<TutorialOverlayHighlightManager>.Instance.RemoveHighlightsWithId(id);
			TutorialOverlayHighlightManager.OnHighlightBackgroundClick -= removeHighlights;
			ended = true;
		}
		
		private bool Ended()
		{
			return ended;
		}

		public override void Finish()
		{
			base.Finish();
			if(autoDisableByInput) {
				TutorialInputLock.inputLocked = inputLockTemp;
			}
		}
	}

	[System.Serializable]
	public class HighlightElement : OverlayElement
	{
		public string textKey;

		public TutorialHighlight.HighlightDirection direction;
		public Texture2D image;
		public Vector3 noteOffset = Vector3.zero;
		public float viewportSizeX = .1f;

		public HighlightElement(OverlayElement.Type type, string name) : base (type, name) {
		}

		/// <summary>
		/// Derived from the image shape: height over width, times cameraAspectRatio, viewportSizeX
		/// and scaleY. For example, an image 200 wide and 100 high with aspect ratio 1.5,
		/// viewportSizeX 0.1 and scaleY 1 gives 0.5 × 1.5 × 0.1 = 0.075. Requires image to be set.
		/// </summary>
		public float viewportSizeY
		{
			get
			{
				float imageDefaultViewportSizeY = ((float)image.height/(float)image.width) * OverlayElement.cameraAspectRatio;
				float viewportSizeY = imageDefaultViewportSizeY * viewportSizeX * scaleY;
				return viewportSizeY;
			}
		}

		public float scaleY = 1;
	}
}
