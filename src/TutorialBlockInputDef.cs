/*
 * Tutorial step that pushes its input-lock settings and lists into the static TutorialInputLock
 * when it activates, and for timed steps clears them again on Finish.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using PrivoTro.DragonFire;

using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public class TutorialBlockInputDef : TutorialDef
	{
		[Tooltip("If > 0, will finish automatically")]
		public float duration;

		public string[] whiteList;

		public string[] blackList;

		public OverlayElement[] whiteListElements;

		public OverlayElement[] blackListElements;

		public bool disable = true;

		protected override void ActivateInstantly()
		{
			TutorialInputLock.inputLocked = disable;
			TutorialInputLock.whiteList = whiteList;
			TutorialInputLock.blackList = blackList;
			TutorialInputLock.whiteListElements = whiteListElements;
			TutorialInputLock.blackListElements = blackListElements;

			// A positive duration becomes the step's progress duration, which is what lets it end
			// by itself.
			progressDuration = duration;
		}

		public override void Finish()
		{
			// With duration zero or less the lock and lists stay as set past this step; otherwise
			// the lock flips to the opposite of disable and all four lists are cleared.
			if (progressDuration > 0)
			{
				TutorialInputLock.inputLocked = !disable;
				TutorialInputLock.whiteList = null;
				TutorialInputLock.blackList = null;
				TutorialInputLock.whiteListElements = null;
				TutorialInputLock.blackListElements = null;
			}
		}
	}
}
