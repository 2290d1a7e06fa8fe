using System;
using System.Threading.Tasks;
using UnityEngine;

namespace TaldaRio.Jobs
{
    /// <summary>
    /// A job that runs off the main thread.
    /// </summary>
    public interface IAsyncJob
    {
        void Run();
    }

    /// <summary>
    /// Runs its jobs off the main thread, one after another in the order they were queued.
    /// </summary>
    public class AsyncJobQueue
    {
        private readonly object sync = new object();
        private Task last = Task.CompletedTask;

        public void Enqueue(IAsyncJob job)
        {
            Enqueue(job.Run);
        }

        public void Enqueue(Action job)
        {
            lock (sync)
            {
                last = last.ContinueWith(done =>
                {
                    try
                    {
                        job();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }, TaskScheduler.Default);
            }
        }
    }
}
