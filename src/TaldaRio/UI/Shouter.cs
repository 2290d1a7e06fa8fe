using System.Collections.Generic;
using UnityEngine;

namespace TaldaRio
{
    public static class CommonShouterKeys
    {
        public const string Welcome = "Welcome";
        public const string WelcomeGame = "WelcomeGame";
    }

    /// <summary>
    /// The scene's voice: says one shout at a time, the queued ones after it. This build plays no audio, so a
    /// shout is done once said.
    /// </summary>
    public class Shouter : MonoBehaviour
    {
        public readonly List<string> Said = new List<string>();

        private readonly Queue<string> queue = new Queue<string>();

        public void Shout(string key)
        {
            queue.Clear();
            Said.Add(key);
        }

        public void QueueShout(string key)
        {
            queue.Enqueue(key);
        }

        void Update()
        {
            if (queue.Count > 0)
                Said.Add(queue.Dequeue());
        }
    }
}
