/*
 * Pauses the battle at card-highlight priority while open. It pauses only if a battle handler
 * exists and is not already paused, and it records that, so closing resumes only a pause it made
 * itself.
 */
namespace PrivoTro.DragonFire
{
	public class CharacterPopup : Popup
	{
		public TMPro.TextMeshProUGUI text;

		private bool resumeBattleOnClose = false;
		public override void OnClosed()
		{
			if (this.resumeBattleOnClose)
			{
				BattleField.Instance.handler.Resume(BattleHandler.PausePriorityLevel.cardHighlight);
			}
		}

		public override void OnActivate(object data)
		{
			if (BattleField.Instance != null && BattleField.Instance.handler != null && !BattleField.Instance.handler.IsPaused())
			{
				this.resumeBattleOnClose = true;
				BattleField.Instance.handler.Pause(BattleHandler.PausePriorityLevel.cardHighlight);
			}
		}
	}
}
