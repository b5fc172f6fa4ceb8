using PrivoTro.DragonFire;
using UnityEngine;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterAsyncPvp()
		{
			EngineHost.RegisterScene("AsyncPVPScene", BuildAsyncPvpScene);
			EngineHost.RegisterScene("AsyncPVPConnectScene", BuildAsyncPvpConnectScene);
		}

		/// <summary>
		/// The async PvP screen: the player's league score and rank, the number of opponents in
		/// the league it faces, the button that finds one and the way back to the map.
		/// </summary>
		private static void BuildAsyncPvpScene()
		{
			EventSystemObject();
			GameObject canvas = Canvas("AsyncPVPScene");
			canvas.AddComponent<MenuState>().id = "AsyncPVPState";
			AsyncPVPMenu menu = canvas.AddComponent<AsyncPVPMenu>();
			menu.scoreText = Child<DragonFireText>(canvas, "ScoreText");
			menu.rankText = Child<DragonFireText>(canvas, "RankText");
			menu.opponentsText = Child<DragonFireText>(canvas, "OpponentsText");
			menu.findOpponentButton = GameButton(canvas, "FindOpponentButton", menu.FindOpponent).gameObject;
			GameButton(canvas, "ReturnButton", menu.Return);
		}

		/// <summary>
		/// The status read again before the async PvP screen, behind a plain waiting screen.
		/// </summary>
		private static void BuildAsyncPvpConnectScene()
		{
			EventSystemObject();
			GameObject canvas = Canvas("AsyncPVPConnectScene");
			canvas.AddComponent<MenuState>().id = "AsyncPVPConnectState";
			canvas.AddComponent<AsyncPVPConnect>();
		}
	}
}
