using PrivoTro.DragonFire;
using TMPro;
using UnityEngine;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		/// <summary>
		/// The end of a battle: a victory, defeat or draw banner, and the buttons the result
		/// offers (continue after a win, retry or back to the map after a loss).
		/// </summary>
		private static void BuildBattleResultPopup()
		{
			BattleResultPopup popup = Popup<BattleResultPopup>("BattleResultPopup");
			popup.victoryContainer = Child(popup.gameObject, "VictoryContainer");
			Picture(popup.victoryContainer, "VictoryBanner");
			popup.defeatContainer = Child(popup.gameObject, "DefeatContainer");
			Picture(popup.defeatContainer, "DefeatBanner");
			popup.drawContainer = Child(popup.gameObject, "DrawContainer");
			Picture(popup.drawContainer, "DrawBanner");
			popup.gainedTrophiesText = new TextMeshProUGUI[0];
			popup.characterContainer = new AsyncPVPHero[0];
			popup.ContinueButton = GameButton(popup.gameObject, "ContinueButton", popup.Proceed).gameObject;
			popup.retryButton = GameButton(popup.gameObject, "RetryButton", popup.Retry).gameObject;
			popup.exitButton = GameButton(popup.gameObject, "ExitButton", popup.GoBack).gameObject;
		}
	}
}
