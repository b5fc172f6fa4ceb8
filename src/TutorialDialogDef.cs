/*
 * Shows a cutscene with input locked until it is on screen, optionally over a clear background,
 * and finishes on the TutorialCutSceneExit message; Finish restores the previous lock and the
 * overlay color.
 */
using System.Collections;

using UnityEngine;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public class TutorialDialogDef : TutorialDef
	{
		public string cutSceneName = "cutscene_1";
		public bool backgroundEnabled = true;

		/// <summary>
		/// Holds the overlay color only while it is replaced, which tells Finish whether to restore
		/// it.
		/// </summary>
		private Color? bgColor = null;

		protected override void ActivateInstantly()
		{
			inputLockTemp = TutorialInputLock.inputLocked;
			TutorialInputLock.inputLocked = true;

			CSManager.Instance.ShowCutScene(cutSceneName);


			if(!backgroundEnabled)
			{
				bgColor = CSManager.Instance.CutSceneOverlay.color;
				CSManager.Instance.CutSceneOverlay.color = Color.clear;
			}

			var tr = new TutorialMessageRequirement("TutorialCutSceneExit", true);
			exitRequirements.Add(tr);

			fsm.StartCoroutine(DeferReleaseInput());
		}

		private IEnumerator DeferReleaseInput() {
			// Skips one frame, then waits until both the cutscene and its overlay are active
			// before unlocking input.
			yield return null;
			while(!CSManager.Instance.IsCutSceneActive || !CSManager.Instance.CutSceneOverlay.gameObject.activeInHierarchy) {
				yield return null;
			}
			TutorialInputLock.inputLocked = false;
		}

		private bool inputLockTemp;

		public override void Finish()
		{
			base.Finish();
			TutorialInputLock.inputLocked = inputLockTemp;

			
			if(bgColor != null)
			{
				CSManager.Instance.CutSceneOverlay.color = bgColor.Value;
				bgColor = null;
			}
		}
	}
}
