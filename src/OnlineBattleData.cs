/*
 * Holds one online battle's record: mode, result, level, opponent, per-card play and kill data,
 * and extra checksum values. OnlineBattleManager fills this record and hashes it when the battle
 * finishes.
 */
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
	public class OnlineBattleData
	{
		public enum BattleResult
		{
			Loss,
			Win,
			Draw
		}

		public class CardData
		{
			public uint insertTime;
			public uint killTime;
			public int	id;
			
			public List<int> killList = new List<int>();
		}

		public GameMode 	mode;
		public BattleResult	result;
		public int 			levelId;
		public	uint		startTime;
		public bool			perfectWin;
		
		public uint 		opponentPlayerId;
		public string 		opponenProfileId = string.Empty;
		public int			opponentPlayerRank;
		public int			opponentPlayerStars;
		
		public int 			heroAttackCount;
		public int 			eventId;
		public int 			eventHp;
		
		public List<CardData> battleCards = new List<CardData>();
		public List<int> checksumData = new List<int>();
		
		/// <summary>
		/// Clears only the card lists, checksum values and perfectWin. Every other field keeps its
		/// previous value until it is overwritten.
		/// </summary>
		public void Reset()
		{
			battleCards.Clear();
			checksumData.Clear();

			perfectWin = false;
		}
	}
}
