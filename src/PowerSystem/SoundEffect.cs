/*
 * Plays a configured sound event either at a world position or on a unit's game object, and
 * reports its sound bank as an in-game asset to load.
 */
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

namespace PrivoTro.DragonFire.PowerSystem
{
    public class SoundEffect : Effect
    {
        public string soundEvent;
        public string soundBankName;

        public SoundEffect(Dictionary<string, fsData> config, ActiveEffectData data, EffectNode owner)
            : base(config, data, owner)
        {
            Dictionary<string, fsData> prms = config["Params"].AsDictionary;

            soundEvent = JSONUtils.ParseString("SoundEvent", prms);
            soundBankName = JSONUtils.ParseString("SoundBankName", prms);
        }

              
        protected override void Activate(UnityEngine.Vector3 position)
        {
            DragonFireSound.PostEvent(this.soundEvent, position);
        }

        protected override void Activate(int unitId)
        {
            Unit character = GetCharacter(unitId);
            // A unit that GetCharacter cannot find plays nothing.
            if (character != null)
            {
                DragonFireSound.PostEvent(this.soundEvent, character.gameObject);
            }
        }

        public override Pair<List<string>, List<CardConfig>> GetRequiredIngameAssets()
        {
            Pair<List<string>, List<CardConfig>> pair = new Pair<List<string>, List<CardConfig>>();
            // Only the asset-name list is filled; the card config list is left unset.
            pair.first = new List<string>();

            pair.first.Add(this.soundBankName);

            return pair;
        }
    }
} 
