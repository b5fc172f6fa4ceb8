/*
 * Base class for bank loaders: subclasses implement Load and Unload, while loaded-state queries
 * read the dictionary supplied by the owner, so owner and controller share one view of which banks
 * are loaded.
 */
using System.Collections.Generic;
using System.Linq;

namespace PrivoTro.DragonFire.Sounds
{
    public abstract class SoundBankCacheController
    {
        /// <summary>
        /// This suffix is stripped from text asset names when banks are copied to disk.
        /// </summary>
        public const string soundbankSuffix = ".bytes";
        public const string soundbankPrefix = "soundbanks";
        public const string streammingsoundsPrefix = "streammingsounds";
        protected Dictionary<string, SoundBankInfo> cache;
        public SoundBankCacheController(Dictionary<string, SoundBankInfo> cache)
        {
            this.cache = cache;
        }

        public abstract bool Load(string soundbank);
        public abstract void Unload(string soundbank, bool force = false);
        public List<SoundBankInfo> GetLoadedSoundBanks()
        {
            // Returns a new list holding the current entries.
            return cache.Values.ToList();
        }
        public bool IsLoaded(string soundbank)
        {
            // Only the key's presence counts, so entries flagged missing also report as loaded.
            return cache.ContainsKey(soundbank);
        }
    }
}
