/*
 * Reads a card's targeting settings from JSON: an asset id, a radius and a lane reticle id.
 */
using UnityEngine;
using PrivoTro.DragonFire.PowerSystem;
using FullSerializer;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
    public class Targeting
    {
        public Targeting(fsData json)
        {
            FromJSON(json);
        }


        public string assetId
        {
            get;
            private set;
        }

        public float radius
        {
            get;
            private set;
        }

        public string laneReticleId
        {
            get;
            private set;
        }

        public void FromJSON(fsData json)
        {
            Dictionary<string, fsData> data = json.AsDictionary;
            // The current assetId is the fallback, so a later FromJSON call without the key keeps
            // the old value.
            assetId = JSONUtils.ParseString("AssetId",data,assetId);
            radius = JSONUtils.ParseFloat("Radius", data, 1.0f);
            laneReticleId = JSONUtils.ParseString("LaneReticleId", data, null);
            // Radius defaults to 1, and any value below 0.0001, including zero and negatives, is
            // also forced to 1.
            if (radius < 0.0001f)
                radius = 1;
        }
    }
}
