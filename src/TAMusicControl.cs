/*
 * Turns music off when musicOff is set; otherwise it turns music on only when the sound settings
 * report it is off, so TurnOnMusic is never called while music is already on.
 */
namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Enables/disables the Music toggle when in the main menu
	/// </summary>
	public class TAMusicControl : TABehaviour<TutorialMusicControlDef>
	{

	}

	[System.Serializable]
	public class TutorialMusicControlDef : TutorialDef
	{
		public bool musicOff = true;

		override protected void ActivateInstantly()
		{
			if (musicOff) {
				OnDemandSingletonMonoBehaviour<SoundSettingsController>.Instance.TurnOffMusic ();
			} else if (!OnDemandSingletonMonoBehaviour<SoundSettingsController>.Instance.isMusicOn) {
				OnDemandSingletonMonoBehaviour<SoundSettingsController>.Instance.TurnOnMusic ();
			}
		}
	}
}
