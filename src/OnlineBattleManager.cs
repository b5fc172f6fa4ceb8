/*
 * Tracks one online battle from start to finish. It records local card plays, reports the start
 * and the result to the server when an online session is running, and signs the result with an
 * HMAC checksum. Init must be called for card plays to be recorded. Without a session, the state
 * jumps straight to Started or Finished.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class OnlineBattleManager
	{
		public enum BattleState
		{
			None,
			Starting,
			Started,
			Finished,
			Error,
			ConnectionError
		}

		/// <summary>
		/// Read through GetState. It stays Starting until the start request answers, and stays None
		/// after FinishBattle until the finish request answers.
		/// </summary>
		private BattleState		battleState;
		public OnlineBattleData	battleData = new OnlineBattleData();

		public void Init()
		{
			Messenger<int, Player>.AddListener("CardPlayed", OnCardPlayed);
		}

		public void Reset()
		{
			battleState = BattleState.None;
			battleData.Reset();
		}

		/// <summary>
		/// Only the local player's plays are kept. insertTime is whole seconds since startup;
		/// killTime and killList are left empty here.
		/// </summary>
		private void OnCardPlayed(int cardId, Player player)
		{
			if (BattleField.Instance != null && BattleField.Instance.handler.Logic.LocalPlayer == player)
			{
				OnlineBattleData.CardData card = new OnlineBattleData.CardData();
				card.insertTime = (uint)Time.time;
				card.id 		= cardId;
				battleData.battleCards.Add(card);
			}
		}

		public void SetPerfectWin(bool perfect)
		{
			battleData.perfectWin = perfect;
		}

		public BattleState GetState()
		{
			return battleState;
		}

		public void StartBattle()
		{
			// Ignores a second start while one is Starting or Started. From None, Finished or
			// either error state, the battle starts fresh.
			if (battleState != BattleState.Starting && battleState != BattleState.Started)
			{
				Reset();
				battleState = BattleState.Starting;

				if (Online.Instance.onlineSession.HasStarted())
				{
					int levelId = LevelConfigs.GetLevel(LevelLoader.LevelName).IntId;
					Online.Instance.rdvBattleClient.RequestStartBattle(OnBattleStarted, (int)LevelLoader.gameSettings.Mode, levelId, battleData.opponenProfileId);
				}
				else
				{
					battleState = BattleState.Started;
				}
			}
		}

		private void OnBattleStarted(RDVService.Error error)
		{
			if (error == RDVService.Error.NoError)
			{
				battleState = BattleState.Started;
				PhoneUIData.Instance.statistics.AddStartedBattle(LevelLoader.gameSettings.Mode);
			}
			else
			{
				battleState = BattleState.Error;
			}
		}

		public void FinishBattle()
		{
			GameMode mode = LevelLoader.gameSettings.Mode;

			// Draw is checked before victory, so a result flagged as both counts as a draw.
			if (ClientMetaGame.MetaPlayer.activeBattleData.results.draw)
			{
				battleData.result = OnlineBattleData.BattleResult.Draw;
			}
			else if (ClientMetaGame.MetaPlayer.activeBattleData.results.victory)
			{
				battleData.result = OnlineBattleData.BattleResult.Win;
				if (mode == GameMode.MultiPlayer && battleData.perfectWin)
					PhoneUIData.Instance.statistics.AddWin(PhoneUIStatistics.BattleType.PVPPerfect);
			}
			else
			{
				battleData.result = OnlineBattleData.BattleResult.Loss;
			}

			PhoneUIData.Instance.statistics.AddBattleResult(mode, battleData.result);

			battleData.mode 			= mode;
			battleData.levelId 			= ClientMetaGame.MetaPlayer.activeBattleData.results.level.Id;
			battleData.heroAttackCount 	= BattleField.Instance.handler.Logic.LocalPlayer.Hero.GetPropertyValue<int>(Unit.Property.AttackCounter);
			PhoneUIData.Instance.statistics.AddHeroAttacks(battleData.heroAttackCount);

			ClientMetaGame.MetaPlayer.GetLevelData(battleData.levelId).valid = false;

			// The checksum is built after result, mode and levelId are set, because it includes
			// them.
			string checksum = CreateBattleChecksum();
			// Online, the state stays None until OnBattleFinished. Offline, it goes straight to
			// Finished and no result is broadcast.
			battleState = BattleState.None;

			if (Online.Instance.onlineSession.HasStarted())
			{
				Online.Instance.rdvBattleClient.RequestFinishBattle(OnBattleFinished, battleData, checksum);
			}
			else
			{
				battleState = BattleState.Finished;
			}
		}

		private void OnBattleFinished(RDVService.Error error)
		{
			if (error == RDVService.Error.NoError)
				battleState = BattleState.Finished;
			else if (error == RDVService.Error.NoConnection)
				battleState = BattleState.ConnectionError;
			else
				battleState = BattleState.Error;

			// Sends true only for a server-confirmed win.
			Messenger<bool>.Broadcast("OnOnlineBattleResult", battleState == BattleState.Finished && battleData.result == OnlineBattleData.BattleResult.Win);
		}

		/// <summary>
		/// Concatenates decimal values with no separators. For example, startTime 100 and one card
		/// (insert 5, kill 0, id 12, no kills), then level 3 and Win (1), gives "100501231". That
		/// string is HMAC-SHA256 signed with the battle secret.
		/// </summary>
		private string CreateBattleChecksum()
		{
			string checksum = string.Empty + battleData.startTime;

			foreach (OnlineBattleData.CardData card in battleData.battleCards)
			{
				checksum += string.Empty + card.insertTime + string.Empty + card.killTime + string.Empty + card.id;

				foreach (int kill in card.killList)
					checksum = checksum + string.Empty + kill;
			}

			foreach (int value in battleData.checksumData)
				checksum = checksum + string.Empty + value;

			checksum = checksum + string.Empty + battleData.levelId;
			checksum = checksum + string.Empty + (int)battleData.result;

			if (battleData.mode == GameMode.Event)
			{
				checksum = checksum + string.Empty + battleData.eventId;
				checksum = checksum + string.Empty + battleData.eventHp;
			}

			return OnlineChecksum.HMACSha256(checksum, OnlineChecksum.GetBattleSecret());
		}
	}
}
