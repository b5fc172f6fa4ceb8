/*
 * Keeps one stars setting per rank number, with each rank's entry created the first time it is
 * asked for.
 */
using UnityEngine;
using FullSerializer;
using System.Collections.Generic;
using PrivoTro.DragonFire.PowerSystem;

namespace PrivoTro.DragonFire
{
    public class PVPConfiguration
    {
        public class RankConfiguration
        {
            public int stars;
        }

        Dictionary<int, RankConfiguration> rankConfiguration = new Dictionary<int, RankConfiguration>();

        public PVPConfiguration()
        {
        }

        /// <summary>
        /// Any rank, including negative or unseen ones, gets an entry, so this never returns null.
        /// The first call for a rank stores a fresh object with stars 0, and later calls return
        /// that same object, so changes made through it persist.
        /// </summary>
        public RankConfiguration GetRankConfiguration(int rank)
        {
            if (!rankConfiguration.ContainsKey(rank))
            {
                rankConfiguration[rank] = new RankConfiguration();
            }

            return rankConfiguration[rank];
        }
    }
}
