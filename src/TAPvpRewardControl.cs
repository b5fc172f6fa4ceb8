/*
 * Sets up the daily shop's PVP pack panel with chosen values for demonstration. Without reset it
 * sets blockedByTutorial and either marks the pack ready or fills the progress bar with the given
 * counts. With reset it clears the flag and starts a coroutine on the panel.
 */
using System.Collections;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Makes it so that the PVPRewards panel can be controlled to predictave values for demonstration puproses
	/// </summary>
	public class TAPvpRewardControl : TABehaviour<TutorialPvpRewardControlDef>
	{
	}

	[System.Serializable]
	public class TutorialPvpRewardControlDef : TutorialDef
	{
		public int winsRequired;
		public int winsAchieved;
		public bool reset;

		override protected void ActivateInstantly()
		{
			
			var pvpPackUI = MenuManager.instance.GetLoadedMenuState<DailyShopUIMenuState>().GetComponentInChildren<BoardGameStorePVPPackUI>();
			if (reset) {
				pvpPackUI.blockedByTutorial = false;
				pvpPackUI.StartCoroutine(ResetSequence(pvpPackUI));

			} else {
				pvpPackUI.blockedByTutorial = true;
				// For example, 3 achieved of 3 required sets Ready, while 2 of 3 initialises the
				// bar fill with 2 and 3.
				if (winsAchieved >= winsRequired) {
					pvpPackUI.state = PVPPackUI.State.Ready;
				} else {
				pvpPackUI.packbarfill.Init(winsAchieved, winsRequired);
				}
			}
			
		}

		/// <summary>
		/// Sets Loading, yields one frame, then sets TimerIsRunning, so the two states land on
		/// separate frames.
		/// </summary>
		IEnumerator ResetSequence(BoardGameStorePVPPackUI pvpPackUI) {
			pvpPackUI.state = PVPPackUI.State.Loading;
			yield return null;
			pvpPackUI.state = PVPPackUI.State.TimerIsRunning;
		}
	}
}
