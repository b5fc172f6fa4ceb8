using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterPvp()
		{
			EngineHost.RegisterScene("MultiplayerConnectScene", BuildMultiplayerConnectScene);
			EngineHost.RegisterScene("BattleVersusPopup", BuildBattleVersusPopup);
			EngineHost.RegisterAsset("NetworkPlayerPrefab", BuildNetworkPlayer);
		}

		/// <summary>
		/// The search for an opponent: the connector that runs the matchmaking and the popup that
		/// shows its progress, with the magnifying glass roaming over a few points. With the start
		/// setting DRAGONFIRE_LOCAL_PVP=1 the game's mock stands in the connector's place, as a
		/// developer puts it there to try the server's flow offline.
		/// </summary>
		private static void BuildMultiplayerConnectScene()
		{
			EventSystemObject();
			GameObject connector = new GameObject("MultiplayerConnector");
			if (System.Environment.GetEnvironmentVariable("DRAGONFIRE_LOCAL_PVP") == "1")
			{
				connector.AddComponent<MockMultiplayerConnector>();
			}
			else
			{
				connector.AddComponent<MultiplayerConnector>();
			}

			MultiplayerMatchmakingUI popup = Popup<MultiplayerMatchmakingUI>("MultiplayerConnectScene");
			popup.parentStatesVisible = false;
			popup.searchingOpponentText = Child<DragonFireText>(popup.gameObject, "SearchingOpponentText");
			popup.cancelSearchButton = GameButton(popup.gameObject, "CancelSearchButton", popup.CancelMatchmaking).gameObject;
			popup.poiRoot = Child(popup.gameObject, "PointsOfInterest").transform;
			for (int i = 0; i < 4; i++)
			{
				Child(popup.poiRoot.gameObject, "Point" + i).transform.localPosition = new Vector3(100f * (i % 2), 100f * (i / 2), 0f);
			}
			popup.magnifyingGlass = Child<Image>(popup.gameObject, "MagnifyingGlass").gameObject;
			popup.mgMaxDistance = 200f;
			popup.mgHoverTime = 1f;
			popup.mgHoverHistory = 1;
			popup.mgSpeedMultiplyer = 0.1f;
			popup.matchmakinStr = Child<DragonFireText>(popup.gameObject, "MatchmakingVersion");
		}

		/// <summary>
		/// The two players face each other before an online match.
		/// </summary>
		private static void BuildBattleVersusPopup()
		{
			BattleVersusPopup popup = Popup<BattleVersusPopup>("BattleVersusPopup");
			popup.localPlayer = VersusPlayer(popup.gameObject, "LocalPlayer");
			popup.opponentPlayer = VersusPlayer(popup.gameObject, "OpponentPlayer");
			popup.versusEffect = Child(popup.gameObject, "VersusEffect");
			popup.versusRoot = (RectTransform)Child(popup.gameObject, "VersusRoot").transform;
		}

		private static BattleVersusPopup.VersusPlayerView VersusPlayer(GameObject parent, string name)
		{
			GameObject go = Child(parent, name);
			GameObject character = Child(go, "Character");
			BuildHeroAnimation(character);
			PVPRanksUI rank = Child<PVPRanksUI>(go, "Rank");
			rank.rankNumber = Child<DragonFireText>(rank.gameObject, "RankNumber");
			rank.rankBanner = (RectTransform)Child(rank.gameObject, "RankBanner").transform;
			return new BattleVersusPopup.VersusPlayerView
			{
				playerContainer = go,
				playerNameText = Child<Text>(go, "PlayerName"),
				levelText = Child<DragonFireText>(go, "Level"),
				character = character.AddComponent<AsyncPVPHero>(),
				characterContainer = (RectTransform)character.transform,
				playerBadge = (RectTransform)Child(go, "PlayerBadge").transform,
				levelBadge = (RectTransform)Child(go, "LevelBadge").transform,
				pvpRankUI = rank,
			};
		}

		/// <summary>
		/// The battle's online screens: the pause screen over a poor link (with the latency
		/// readouts a developer turns on) and the cover while the second player is awaited, with
		/// its way out.
		/// </summary>
		private static void BuildMultiplayerScreens(GameObject canvas)
		{
			MultiplayerConnectionStateScreen state = Child<MultiplayerConnectionStateScreen>(canvas, "MultiplayerConnectionState");
			state.stateDisplayScreen = Child<Image>(state.gameObject, "PoorConnectionScreen").gameObject;
			state.localLatency = Child<Text>(state.gameObject, "LocalLatency");
			state.remoteLatency = Child<Text>(state.gameObject, "RemoteLatency");
			state.stateDisplay = Child<Text>(state.gameObject, "ConnectionState");

			GameObject go = Child(canvas, "MultiplayerWaitScreen");
			go.SetActive(false);
			MultiplayerWaitScreen wait = go.AddComponent<MultiplayerWaitScreen>();
			wait.waitScreenRoot = (RectTransform)Child<Image>(go, "WaitScreen").transform;
			GameButton(wait.waitScreenRoot.gameObject, "LeaveMatchButton", wait.OnExit);
			go.SetActive(true);
		}

		/// <summary>
		/// A player of an online match with its network view, which also carries its game time
		/// for the connection watch.
		/// </summary>
		private static GameObject BuildNetworkPlayer()
		{
			GameObject go = new GameObject("NetworkPlayer");
			go.AddComponent<PhotonView>();
			go.AddComponent<NetworkPlayer>();
			go.AddComponent<PvPPauseStateInterface>();
			return go;
		}
	}
}
