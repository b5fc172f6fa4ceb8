/*
 * Tracks a player's PVP rank, stars, win count and reward, refreshed from parsed JSON. Each
 * refresh keeps the previous rank snapshot next to the new one and broadcasts both, so listeners
 * can compare before and after.
 */
using System;
using System.Collections.Generic;
using FullSerializer;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
    public class PVPPlayer
    {
        public int rank;
        public int stars;
        public int eloRank;

        /// <summary>
        /// Only FromJSON sets this, and it is never lower than the rank parsed in the same call.
        /// </summary>
        public int maxRank { get; private set; }
        public int starsOnRank;

        public uint nextRewardUnlockTime;
        public uint nextRewardTotalTime;
        public bool winStreak;
        public int winCount;
        public PVPRank previousRank;
        public PVPRank currentRank;

        public PVPReward reward;

        public class PVPRank
        {
            public int stars;
            public int starsOnRank;
            public int rank;

            /// <summary>
            /// Two snapshots are equal when stars, starsOnRank and rank all match, even if they are
            /// different objects.
            /// </summary>
            public override bool Equals(System.Object other)
            {
                if (other is PVPRank)
                {
                    var otherRank = other as PVPRank;
                    return stars == otherRank.stars && starsOnRank == otherRank.starsOnRank && rank == otherRank.rank;
                }

                return false;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Reference checks come first, so two nulls are equal and exactly one null is unequal
            /// without calling Equals on null.
            /// </summary>
            public static bool operator ==(PVPRank p1, PVPRank p2)
            {
                if (ReferenceEquals(p1, p2))
                {
                    return true;
                }

                if (ReferenceEquals(p1, null) || ReferenceEquals(p2, null))
                {
                    return false;
                }

                return p1.Equals(p2);
            }

            public static bool operator !=(PVPRank p1, PVPRank p2)
            {
                return !(p1 == p2);
            }

        }

        /// <summary>
        /// Each ParseInt call passes the field's current value as the fallback, so a missing key
        /// leaves that field unchanged. win_streak instead falls back to false. starsOnRank is not
        /// read here, so the snapshot copies whatever value the field already holds.
        /// </summary>
        public void FromJSON(Dictionary<string, fsData> dict)
        {
            stars = JSONUtils.ParseInt("stars", dict, stars);
            rank = JSONUtils.ParseInt("rank", dict, rank);
            eloRank = JSONUtils.ParseInt("elo_rank", dict, eloRank);

            // A stored max below the current rank is raised to it: max_rank 4 with rank 6 gives 6.
            maxRank = Math.Max(JSONUtils.ParseInt("max_rank", dict, maxRank), rank);
            winStreak = JSONUtils.ParseBool("win_streak", dict, false);

            // The old snapshot must be kept before it is replaced. On the first call it is null,
            // so both snapshots end up as the same object and listeners see no change.
            previousRank = currentRank;
            currentRank = new PVPRank()
            {
                rank = rank,
                stars = stars,
                starsOnRank = starsOnRank
            };
            if (previousRank == null)
            {
                previousRank = currentRank;
            }

            // Listeners receive the previous snapshot first, then the current one.
            Messenger<PVPRank, PVPRank>.Broadcast("PVPRankRefreshed", previousRank, currentRank);
        }

        public void AddWin()
        {
            winCount++;
            // The count is capped at the card pack's required wins. With requiredWins 3, a fourth
            // win moves winCount from 3 to 4, and it is then set back to 3.
            if (winCount > PVP.Instance.cardPackReward.requiredWins)
            {
                winCount = PVP.Instance.cardPackReward.requiredWins;
            }
        }

        public void AddLoss()
        {
            // Stars never go below zero, and rank is left untouched.
            if (stars > 0)
                stars--;
        }
    }

    public class PVPReward : ItemList
    {
        public int rank;
        public int requiredWins;
        public int rewardId;

        public int GetWinCount()
        {
            return requiredWins;
        }
    }
}
