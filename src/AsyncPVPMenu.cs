using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The async PvP screen: the player's league score and rank as the server keeps them, and the
	/// search for an opponent among the players of the league it faces. The player enters with
	/// its own name, deck and gear, which are saved for the others to meet; a player out of a
	/// league joins one first. The match is a local battle where the AI plays the opponent.
	/// </summary>
	public class AsyncPVPMenu : MonoBehaviour
	{
		public const string BattleLevel = "MP_LavaPool";

		public DragonFireText scoreText;
		public DragonFireText rankText;
		public DragonFireText opponentsText;
		public GameObject findOpponentButton;

		private OnlinePvPManager pvpManager = new OnlinePvPManager();
		private bool matchFound = false;

		private void Start()
		{
			AsyncPVPPlayer player = Singleton<AsyncPVPManager>.Instance.player;
			player.name = ClientMetaGame.MetaPlayer.name;
			player.SetDeck(ClientMetaGame.MetaPlayer.Deck.ToList());
			player.SetGear(ClientMetaGame.MetaPlayer.ActiveGear.ToList());
			findOpponentButton.SetActive(false);
			// The connect scene has read the status already; a first visit reads it here.
			if (Singleton<AsyncPVPManager>.Instance.status == AsyncPVPManager.Status.UNINITIALIZED)
			{
				pvpManager.InitPvP(OnInited);
			}
			else
			{
				OnInited(OnlineError.ErrorNone);
			}
		}

		private void Update()
		{
			pvpManager.Update();
			// The battle loads once the screen's own transition is over.
			if (matchFound && LevelLoader.LoadBattleLevel(BattleLevel))
			{
				matchFound = false;
			}
		}

		private void OnInited(OnlineError error)
		{
			AsyncPVPManager manager = Singleton<AsyncPVPManager>.Instance;
			scoreText.Text = manager.player.score.ToString();
			rankText.Text = manager.player.rank.ToString();
			opponentsText.Text = manager.status == AsyncPVPManager.Status.IN_LEAGUE ? manager.opponentLeague.players.Count.ToString() : string.Empty;
			findOpponentButton.SetActive(error == OnlineError.ErrorNone);
		}

		public void FindOpponent()
		{
			AsyncPVPManager manager = Singleton<AsyncPVPManager>.Instance;
			findOpponentButton.SetActive(false);
			pvpManager.SaveDeck(null, manager.player.Deck);
			pvpManager.SaveOutfit(null, manager.player.ActiveGear);
			if (manager.status == AsyncPVPManager.Status.IN_LEAGUE)
			{
				pvpManager.StartMatch(OnMatchStarted);
			}
			else
			{
				pvpManager.StartPvP(OnJoined);
			}
		}

		/// <summary>
		/// Joining reads the player's league only; the league it faces comes with a new init.
		/// </summary>
		private void OnJoined(OnlineError error)
		{
			if (error != OnlineError.ErrorNone)
			{
				OnInited(error);
				return;
			}
			pvpManager.InitPvP(initError =>
			{
				OnInited(initError);
				if (initError == OnlineError.ErrorNone && Singleton<AsyncPVPManager>.Instance.status == AsyncPVPManager.Status.IN_LEAGUE)
				{
					findOpponentButton.SetActive(false);
					pvpManager.StartMatch(OnMatchStarted);
				}
			});
		}

		private void OnMatchStarted()
		{
			matchFound = true;
		}

		public void Return()
		{
			LevelLoader.LoadMainMenu();
		}
	}
}
