using System.Collections.Generic;
using System.Linq;
using TaldaRio.UI.UITypes;

namespace TaldaRio
{
    /// <summary>
    /// The game's root object, held by the entry scene; it survives scene loads and runs the registered update handlers.
    /// </summary>
    public class GameController : PersistentSingleton<GameController, ShowInHierarchyNoSpawn>
    {
        public enum EnvironmentType
        {
            Production,
            Demo,
            Dev,
        }

        private static readonly List<IUpdateHandler> updateHandlers = new List<IUpdateHandler>();
        private static readonly List<IUpdateHandler> lateUpdateHandlers = new List<IUpdateHandler>();

        /// <summary>
        /// The game's HTTP host (the project settings give it for the current environment).
        /// </summary>
        public string GameHost { get; set; }

        public GameClient Client
        {
            get { return GameClient.Instance; }
        }

        public static void AppExit()
        {
            UnityEngine.Application.Quit();
        }

        public static void RegisterUpdateCallback(IUpdateHandler handler, bool late = false)
        {
            var handlers = late ? lateUpdateHandlers : updateHandlers;
            if (!handlers.Contains(handler))
                handlers.Add(handler);
        }

        public static void UnregisterUpdateCallback(IUpdateHandler handler, bool late = false)
        {
            (late ? lateUpdateHandlers : updateHandlers).Remove(handler);
        }

        private void Update()
        {
            RunHandlers(updateHandlers, false);
        }

        private void LateUpdate()
        {
            RunHandlers(lateUpdateHandlers, true);
        }

        // Handlers run by update order; registrations made while running take effect next frame,
        // handlers unregistered while running are skipped.
        private static void RunHandlers(List<IUpdateHandler> handlers, bool late)
        {
            foreach (var handler in handlers.OrderBy(h => h.GetUpdateOrder()).ToList())
            {
                if (!handlers.Contains(handler) || !handler.CanUpdate())
                    continue;
                if (late)
                    handler.HandleLateUpdate();
                else
                    handler.HandleUpdate();
            }
        }
    }
}
