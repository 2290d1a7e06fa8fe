using System.IO;
using UnityEngine;

namespace TaldaRio.FacebookSDK
{
    /// <summary>
    /// Keeps the game's log in a file on the device (log.txt in the persistent data folder) once its callback is registered
    /// </summary>
    public class Logger : PersistentSingleton<Logger, ReuseGameObject>
    {
        private bool registered;

        public void RegisterCallback()
        {
            if (registered)
                return;
            registered = true;
            Application.logMessageReceived += OnLog;
        }

        private void OnDestroy()
        {
            Application.logMessageReceived -= OnLog;
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            File.AppendAllText(Path.Combine(Application.persistentDataPath, "log.txt"), string.Format("{0}: {1}\n", type, condition));
        }
    }
}
