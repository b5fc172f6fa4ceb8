/*
 * An asset list that maps animation names to sound event names. TryGetValue looks up the event for
 * an animation.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace PrivoTro.DragonFire
{
    [CreateAssetMenu(menuName = "DragonFire/" + "SpawnerAnimationSounds", fileName = "SpawnerAnimationSound")]
    public class SpawnerAnimationSounds : SingletonScriptableObject<SpawnerAnimationSounds>
    {

        [Serializable]
        public class Entry
        {
            public string Animation;
            public string SoundEvent;
        }

        public List<Entry> entries = new List<Entry>();

        /// <summary>
        /// Scans the entries in list order and returns the first entry whose Animation matches, so
        /// later duplicates are never reached. On no match it returns false, with string.Empty as
        /// the result.
        /// </summary>
        public bool TryGetValue(string animation, out string soundEvent)
        {
            foreach (var entry in entries)
            {
                if (entry.Animation == animation)
                {
                    soundEvent = entry.SoundEvent;
                    return true;
                }
            }

            soundEvent = string.Empty;

            return false;
        }
    }
}
