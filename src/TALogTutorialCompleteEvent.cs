/*
 * Logs a tutorial-finish event through the event tracking manager as soon as the step activates,
 * adding no exit requirement.
 */
namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Logs a tutorial complete event
	/// </summary>
	/// 
	public class TALogTutorialCompleteEvent : TABehaviour<TutorialLogTutorialCompleteEventDef>
	{
	}

	[System.Serializable]
	public class TutorialLogTutorialCompleteEventDef : TutorialDef
	{
		override protected void ActivateInstantly ()
		{
			var manager = OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance;
			manager.LogTutorialCompleteEvent("custom.player.tutorialFinish");
		}
	}
}
