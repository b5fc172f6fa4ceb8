/*
 * Runs queued jobs strictly one at a time, on a coroutine that survives scene loads. Each job gets
 * Init, then its Run coroutine is awaited to completion, then Cleanup. An empty queue is checked
 * once per frame, and the loop ends once OnDestroy sets exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class JobManager : OnDemandSingletonMonoBehaviour<JobManager>
    {
        protected override bool DestroyOnLoad { get { return false; } }

        private Queue<JobBase> jobs;
        private bool exit;

        protected override void OnAwake()
        {
            jobs = new Queue<JobBase>();
            exit = false;

            this.StartCoroutine(RunJobs());
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            exit = true;
        }

        public void QueueJob(JobBase job)
        {
            jobs.Enqueue(job);
        }
        private IEnumerator RunJobs()
        {
            while (!exit)
            {
                if (jobs.Count > 0)
                {
                    JobBase job = jobs.Dequeue();

                    job.Init();
                    // Yielding the started coroutine holds the loop until Run finishes, so the
                    // next job's Init never overlaps this job.
                    yield return StartCoroutine(job.Run());
                    job.Cleanup();
                }
                else
                {
                    yield return null;
                }
            }
        }
    }
}
