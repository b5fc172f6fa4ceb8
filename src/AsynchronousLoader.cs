/*
 * Runs queued load operations from one coroutine, starting no more than maxParallelLoads at a time
 * and checking them once every everyFrame frames. Finished items get OnLoad and leave the queue,
 * and the coroutine clears its own field and ends once the queue is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
    public class AsynchronousLoader : MonoBehaviour
    {

        protected Coroutine coroutine;

        public int maxParallelLoads = 3;
        public int everyFrame = 1;

        protected List<IAsyncLoadOperation> loadQueue = new List<IAsyncLoadOperation>();

        public void AddItem(IAsyncLoadOperation item)
        {
            loadQueue.Add(item);
            // A coroutine starts only when none is running, and since it sets the field to null
            // when the queue drains, a later AddItem starts a new one.
            coroutine = coroutine ?? StartCoroutine(parallelLoad());
        }

        internal void OnDestroy()
        {
            if(coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }

        protected virtual IEnumerator parallelLoad()
        {
            int parallelDownloads = 0;
            int frameCount = 0;

            while (loadQueue.Count > 0)
            {
                // frameCount begins at zero and rises after each yield, so with everyFrame = 3 the
                // queue is processed on every third frame, and with 1 on every frame after the
                // first.
                if (frameCount == everyFrame)
                {
                    for (int i = 0; i < loadQueue.Count; i++)
                    {
                        IAsyncLoadOperation item = loadQueue[i];
                        if (!item.started && parallelDownloads < maxParallelLoads)
                        {
                            item.Start();
                            ++parallelDownloads;
                        }
                        if (!item.keepWaiting)
                        {
                            item.OnLoad();
                            // Stepping i back keeps the loop on the element that shifted into the
                            // removed slot. An item that finishes in the same pass it started in
                            // still frees its slot here.
                            loadQueue.RemoveAt(i--);
                            --parallelDownloads;
                        }
                    }
                    frameCount = 0;
                }

                if (loadQueue.Count > 0)
                {
                    // Skipping the yield when the queue is empty lets the loop exit and clear the
                    // field in the same frame.
                    yield return null;
                }

                frameCount++;
            }

            coroutine = null; // Mark coroutine not running
        }

        public virtual void Cancel()
        {
            Debug.LogWarning("Cancel operations here");
        }
    }
}
