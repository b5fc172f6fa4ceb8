/*
 * Writes sound bank bytes to a file on a background thread that starts as soon as the job is
 * constructed, even before it is queued. Run waits for the write to end, then broadcasts
 * SoundBankCopied with the hash and the file path.
 */
using System.Collections;
using System.IO;
using System.Threading;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class SoundBankCopyJob : JobBase
    {
        Thread thread;
        string hash;
        string file;

        public SoundBankCopyJob(byte[] data, string hash, string file)
        {
            this.hash = hash;
            this.file = file;

            thread = new Thread(WriteFile);
            thread.Start(data);
        }

        public override void Init()
        {
        }
        public override void Cleanup()
        {
            if (thread != null && thread.IsAlive) thread.Abort();
        }
        public override IEnumerator Run()
        {
            while (thread != null && thread.IsAlive) yield return null;

            Messenger<string, string>.Broadcast("SoundBankCopied", hash, file);
        }

        void WriteFile(object data)
        {
            byte[] bytes = (byte[])data;
            // WriteAllBytes creates the file, or replaces it if it already exists.
            File.WriteAllBytes(file, bytes);
        }
    }
}
