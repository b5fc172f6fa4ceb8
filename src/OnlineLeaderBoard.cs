/*
 * Reads a server leaderboard in pages of BlockSize ranks and caches at most MaxBlocks pages.
 * GetEntry returns null until a page has loaded, so callers poll it. Only one request is in flight
 * at a time, and the latest deferred page is remembered in nextRank.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire
{
	public class OnlineLeaderBoard
	{
		public string		name;
		public string		context;
		protected int		_totalPlayers;

		// request data
		protected bool	waitingForQuery = false;

		/// <summary>
		/// The constructor overwrites both defaults, with 50 and 20 unless given.
		/// </summary>
		protected int BlockSize	= 20; 	// maximum in 1 query
		protected int MaxBlocks	= 20;
		/// <summary>
		/// Compared against Time.time in whole seconds; an older page is marked for reload.
		/// </summary>
		protected int CacheTime = 600; // in seconds
		
		protected Dictionary<int, OnlineLeaderBoardBlock> data = new Dictionary<int, OnlineLeaderBoardBlock>();
		/// <summary>
		/// -1 means nothing is deferred. Only the most recent deferred start index is kept.
		/// </summary>
		protected int nextRank = -1;

		public OnlineLeaderBoard(string name, string context, int blockSize = 50, int maxBlocks = 20)
		{
			this.name		= name;
			this.context	= context;
			this.BlockSize	= blockSize;
			this.MaxBlocks	= maxBlocks;
		}

		public int totalPlayers
		{
			get { return _totalPlayers; }
			protected set { _totalPlayers = value; }
		}

		public OnlineLeaderBoardEntry GetEntry(int rank)
		{
			// A totalPlayers of 0 means unknown, so only negative ranks are rejected then.
			if (rank < 0 || (totalPlayers != 0 && rank >= totalPlayers))
				return null;

			// With BlockSize 50, rank 120 gives block 2, entry 20, and a 1-based server start
			// index of 101.
			int entryRank 		 = rank % BlockSize;
			int blockId 		 = rank / BlockSize;
			OnlineLeaderBoardBlock block = GetBlock(blockId);
			
			if (block.state == OnlineLeaderBoardBlock.State.Ready && entryRank >= 0 && entryRank < block.entries.Count)
			{
				return block.entries[entryRank];
			}
			else if (block.state == OnlineLeaderBoardBlock.State.None)
			{
				int startIndex = blockId * BlockSize + 1;
				
				InternalLoadLeaderBoard(block, startIndex, BlockSize);
			}
			
			return null;
		}
		
		private OnlineLeaderBoardBlock GetBlock(int blockId)
		{
			OnlineLeaderBoardBlock block;
			uint time = (uint)Time.time;

			if (data.ContainsKey(blockId))
			{
				block = data[blockId];
				// A stale page keeps its entries but returns to None, so the next GetEntry reloads
				// it.
				if (time - block.updated > CacheTime)
					block.state = OnlineLeaderBoardBlock.State.None;
			}
			else
			{
				block = new OnlineLeaderBoardBlock();
				data.Add(blockId, block);
			}
			
			block.lastAccess = time;
			
			// Evicts the least recently accessed page. The page just fetched has the newest
			// lastAccess, so it is kept.
			if (data.Count > MaxBlocks) 
			{
				int oldest = -1;
				foreach (KeyValuePair<int, OnlineLeaderBoardBlock> i in data) 
				{
					if (oldest == -1 || i.Value.lastAccess < data[oldest].lastAccess)
						oldest = i.Key;
				}
				
				if (oldest != -1)
					data.Remove(oldest);
			}
			
			return block;
		}
		
		protected virtual void InternalLoadLeaderBoard(OnlineLeaderBoardBlock block, int startIndex, int count)
		{
			// While a request is pending, only the start index is stored.
			if (waitingForQuery == true)
				nextRank = startIndex;
			else
			{
				Online.Instance.rdvPlayerStats2Client.RequestLeaderBoard(
					OnLeaderBoardBlockLoadedCallback, block, name, context, startIndex, count);
				
				waitingForQuery = true;
			}
		}

		protected void OnLeaderBoardBlockLoadedCallback(RDVService.Error error, OnlineLeaderBoardBlock resultData, int totalPlayers)
		{
			waitingForQuery 		= false;
			resultData.state 		= OnlineLeaderBoardBlock.State.Ready;
			resultData.updated		= (uint)Time.time;
			this.totalPlayers 		= totalPlayers;

			if (nextRank != -1)
			{
				// nextRank holds a 1-based start index. Passed as a rank it still lands in the
				// same page when BlockSize is above 1; for example, 101 / 50 = 2.
				GetEntry(nextRank);
				nextRank = -1;
			}
		}
	}
}
