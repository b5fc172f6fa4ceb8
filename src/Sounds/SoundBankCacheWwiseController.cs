/*
 * Loads and unloads banks by name through AkBankManager. The asynchronous callback writes each
 * result into the shared cache, which is how IsLoaded becomes true.
 */
using System.Collections.Generic;
namespace PrivoTro.DragonFire.Sounds
{
    public class SoundBankCacheWwiseController : SoundBankCacheController
    {
        /// <summary>
        /// The delegate is created on the first Load and reused, so later calls do not allocate a
        /// new one.
        /// </summary>
        AkCallbackManager.BankCallback cachedCallback;
        public SoundBankCacheWwiseController(Dictionary<string, SoundBankInfo> cache) : base(cache)
        {
        }
        public override bool Load(string soundbankName)
        {
            AkBankManager.LoadBankAsync(soundbankName, cachedCallback ?? (cachedCallback = callback));
            // Always returns true, because success or failure is reported later through the
            // callback.
            return true;
        }
        public override void Unload(string soundbankName, bool force = false)
        {
            // force is not used, and the cache entry is left for the caller to remove.
            AkBankManager.UnloadBank(soundbankName);
        }
        void callback(
                     uint in_bankID,
                     System.IntPtr in_InMemoryBankPtr,
                     AKRESULT in_eLoadResult,
                     uint in_memPoolId,
                     object in_Cookie)
        {
            if (in_eLoadResult == AKRESULT.AK_Success || in_eLoadResult == AKRESULT.AK_BankAlreadyLoaded)
            {
                // Results are recorded only when the cookie is an AkBankHandle; otherwise nothing
                // enters the cache.
                var bank = in_Cookie as AkBankHandle;
                if (bank != null)
                {
                    var n = bank.bankName;
                    cache[n] = new SoundBankInfo { name = n, missing = false, id = in_bankID};
                }
                    
            }
            else
            {
                var bank = in_Cookie as AkBankHandle;
                if (bank != null)
                {
                    var n = bank.bankName;
                    // Failures are stored flagged missing and without an ID, so anything waiting
                    // on IsLoaded still finishes.
                    cache[n] = new SoundBankInfo { name = n, missing = true };
                }
            }
        }

    }
}
