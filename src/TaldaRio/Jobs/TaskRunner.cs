using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace TaldaRio.Jobs
{
    /// <summary>
    /// Runs on the main thread, in its next update, the actions that other threads queue; it sits on the GameController.
    /// </summary>
    public class TaskRunner : MonoBehaviour
    {
        private static readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();

        public static void QueueOnMainThread(Action action)
        {
            pending.Enqueue(action);
        }

        private void Update()
        {
            Action action;
            for (int count = pending.Count; count > 0 && pending.TryDequeue(out action); count--)
            {
                action();
            }
        }
    }
}
