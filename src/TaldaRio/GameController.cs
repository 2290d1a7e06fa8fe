using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sfs2X.Entities.Data;
using TaldaRio.FacebookSDK;
using TaldaRio.UI.UITypes;
using XUPorterJSON;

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
        public string GameHost
        {
            get { return AdminGameMenu.ValidateHost(ProjectSettings.GetGameHost()); }
        }

        public GameClient Client
        {
            get { return GameClient.Instance; }
        }

        // A travel starts from the scene to the new scene
        public static event Action<string, string> OnTravelStart;

        internal static void TravelStarted(string scene, string newScene)
        {
            if (OnTravelStart != null)
                OnTravelStart(scene, newScene);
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

        // The device properties the game host sent: name -> value
        private static Hashtable globalProperties = new Hashtable();

        public static GameController PersistentInstance
        {
            get { return Instance; }
        }

        public TalsavikConnection Connection { get; private set; }

        // The download cache that the entry view puts beside GameController
        public DownloadController DownloadController { get; private set; }

        // The game host's global properties are in
        public bool globalSerivicesStarted;

        public FacebookController FBController { get; private set; }

        public string Platform
        {
            get { return ProjectSettings.GetPlatformLabel(); }
        }

        public string FacebookAppId
        {
            get { return ProjectSettings.GetFacebookAppId(); }
        }

        // The type of the scene before the current one
        public SceneType PreviousSceneType { get; set; }

        public Scene CurrentScene
        {
            get { return Node.CurrentScene; }
        }

        public static Scene GetCurrentScene()
        {
            return Instance.CurrentScene;
        }

        protected override void Awake()
        {
            base.Awake();
            if (Instance != this)
                return;
            Connection = gameObject.AddComponent<TalsavikConnection>();
            FBController = gameObject.AddComponent<FacebookController>();
            DownloadController = GetComponent<DownloadController>();
        }

        private void Start()
        {
            Connection.SetupCallbacks();
            Client.RegisterServerListener(this, "currency.packs", OnCurrencyPacks);
        }

        // The packs the player asked for open the store; the answer to a request of a zone goes to its requester
        private void OnCurrencyPacks(ServerCommand command)
        {
            ISFSObject answer = (ISFSObject)command.SmartFoxEvent.Params["params"];
            if (!answer.ContainsKey("zone"))
                Popup.Open<PopupStore>(p => p.Init(answer), null, null);
        }

        // A connection job started or ended: once the connection is ready, the player's prefs are loaded
        public void OnConnectionJobChanged()
        {
            if (!Connection.HasRunningJob() && Connection.IsConnectionReady())
                UserConfigManager.Instance.InitUserConfig();
        }

        public void OnReceivedGlobalProperties(ArrayList properties)
        {
            Hashtable received = new Hashtable();
            foreach (object item in properties)
            {
                Hashtable property = item as Hashtable;
                if (property != null && property["name"] != null)
                    received[property["name"]] = property["value"];
            }
            globalProperties = received;
            globalSerivicesStarted = true;
        }

        // A global property, or the key inside the property named group (and inside its member subgroup)
        private static object GetGlobal(string key, string group, string subgroup)
        {
            Hashtable scope = globalProperties;
            foreach (string name in new[] { group, subgroup })
            {
                if (name == null)
                    continue;
                object value = scope[name];
                scope = value as Hashtable ?? (value is string ? ((string)value).hashtableFromJson() : null);
                if (scope == null)
                    return null;
            }
            return scope[key];
        }

        public static string GetGlobalString(string key, string def = null, string group = null, string subgroup = null)
        {
            object value = GetGlobal(key, group, subgroup);
            return value == null ? def : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static int GetGlobalInt(string key, int def = 0, string group = null, string subgroup = null)
        {
            object value = GetGlobal(key, group, subgroup);
            double number;
            return value != null && double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (int)number : def;
        }

        public static bool GetGlobalFlag(string key, bool def = false, string group = null, string subgroup = null)
        {
            object value = GetGlobal(key, group, subgroup);
            if (value is bool)
                return (bool)value;
            string text = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
            bool flag;
            if (bool.TryParse(text, out flag))
                return flag;
            double number;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number != 0 : def;
        }

        public static ArrayList GetGlobalArray(string key, ArrayList def = null, string group = null, string subgroup = null)
        {
            object value = GetGlobal(key, group, subgroup);
            return value as ArrayList ?? (value is string ? ((string)value).arrayListFromJson() : null) ?? def;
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
