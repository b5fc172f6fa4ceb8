/*
 * Passes the configured episode and level to SetProgress when the step activates.
 */
using UnityEngine;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public class TutorialDebugSetProgressDef : TutorialDef
	{
		public int episodeReached = 0;
		public int levelInEpisodeReached = 0;
		protected override void ActivateInstantly()
		{
			SetProgress(episodeReached, levelInEpisodeReached);
		}

		public static void SetProgress(int episodeToReach, int levelToReach) {
		}
	}
}
