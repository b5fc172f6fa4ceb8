/*
 * Loads a level's config by id from LevelConfigs. An unknown id logs an error and makes
 * construction fail with ArgumentException. The level never reports finished and takes its
 * environment from that config.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    [Serializable]
    public class WebLevel : Level
    {

        public WebLevel(BattleLogic logic, string id) : base(logic, id)
        {
            // Logic and Config are assigned again after the base constructor has run with the same
            // id.
            Logic = logic;
            Config = LevelConfigs.GetLevel(id);
            if (Config == null)
            {
                Debug.LogError("Missing level '" + id + "' in level config!");
                throw new ArgumentException("Invalid level id: " + id);
            }
        }

        

        public override bool Finished
        {
            get
            {
                return false;
            }
        }

        public override string environment
        {
            get
            {
                return Config.environment;
            }
        }

        public override float ScrollOffset { get; set; }
    }
}
