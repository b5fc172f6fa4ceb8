/*
 * Pauses or resumes the battle at tutorial priority when a battlefield exists, acting only if the
 * current paused state differs from the request. Pausing posts a tutorial pause sound only when
 * the tutorial bank is loaded and otherwise logs a warning; resuming posts its sound
 * unconditionally.
 */
namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Pauses or unpauses gameplay
	/// </summary>
	public class TAPauseGame : TABehaviour<TutorialPauseGameDef>
	{

	}

	[System.Serializable]
	public class TutorialPauseGameDef : TutorialDef
	{
		public bool pause = true;

		override protected void ActivateInstantly()
		{
			if (SingletonMonoBehaviour<BattleField>.Instance != null) {
				var handler = SingletonMonoBehaviour<BattleField>.Instance.handler;

				if (pause && !handler.IsPaused ()) {
					SingletonMonoBehaviour<BattleField>.Instance.handler.Pause (BattleHandler.PausePriorityLevel.Tutorial);
					if (SoundBankCache.IsLoaded ("SoundBank_Tutorial")) {
						DragonFireSound.PostEvent ("Pause_Tutorial", fsm.gameObject);
					} else {
						UnityEngine.Debug.LogWarning ("Soundbank not loaded: SoundBank_Tutorial");
					}
				} else if (!pause && handler.IsPaused ()) {
					SingletonMonoBehaviour<BattleField>.Instance.handler.Resume (BattleHandler.PausePriorityLevel.Tutorial);
					DragonFireSound.PostEvent ("Resume_Tutorial", fsm.gameObject); 
				}
			}
		}
	}
}
