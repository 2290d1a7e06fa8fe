using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace TaldaRio
{
    /// <summary>
    /// The player's client of the game servers.
    /// </summary>
    public class GameClient : PersistentSingleton<GameClient, ShowInHierarchyNoSpawn>
    {
        // SmartFox events that reach the server listeners by their type name; extension responses reach them by cmd.
        private static readonly string[] smartfoxEvents =
        {
            SFSEvent.SOCKET_ERROR, SFSEvent.CONNECTION, SFSEvent.CONNECTION_LOST, SFSEvent.CONNECTION_RETRY,
            SFSEvent.CONNECTION_RESUME, SFSEvent.LOGIN, SFSEvent.LOGIN_ERROR, SFSEvent.LOGOUT,
            SFSEvent.ROOM_JOIN, SFSEvent.ROOM_JOIN_ERROR, SFSEvent.EXTENSION_RESPONSE, USER_VARIABLES_INITIALIZED
        };

        // The zone's event once the player's user variables are set after the login
        private const string USER_VARIABLES_INITIALIZED = "UserVariablesInitialized";

        /// <summary>
        /// The owner identifies a subscription. A second registration by the same owner for the
        /// same name replaces its handler instead of adding another.
        /// </summary>
        private class ServerListener
        {
            public object Owner;
            public Action<ServerCommand> Handler;
        }

        /// <summary>
        /// Keyed by command name: the cmd of an extension response, otherwise the SmartFox event
        /// type.
        /// </summary>
        private readonly Dictionary<string, List<ServerListener>> serverListeners = new Dictionary<string, List<ServerListener>>();

        protected SmartFox smartfox;

        /// <summary>
        /// Id of this game among the maker's games.
        /// </summary>
        public int IdVideoGame;

        /// <summary>
        /// SmartFox server and zone to connect to (the SmartFox configuration fills them).
        /// </summary>
        public string Host { get; set; }
        public int Port { get; set; }
        public string Zone { get; set; }

        /// <summary>
        /// The player's TalsaVik token (the credentials fill it); the login and the game host's api use it.
        /// </summary>
        public string TalsavikToken { get; set; }

        /// <summary>
        /// False before OnStart and after OnShutdown, because smartfox is null then.
        /// </summary>
        public bool IsConnected { get { return smartfox != null && smartfox.IsConnected; } }
        public bool IsLoggedIn { get; private set; }
        public bool IsInRoom { get { return IsLoggedIn && smartfox.LastJoinedRoom != null; } }
        /// <summary>
        /// Set by the zone's UserVariablesInitialized event. It is cleared together with IsLoggedIn
        /// on logout or a lost connection.
        /// </summary>
        public bool UserVariablesInitialized { get; private set; }

        /// <summary>
        /// The player, with the variables the zone sets after the login.
        /// </summary>
        public readonly Player Player = new Player();

        // The client holds a connection, whether or not the network still carries it
        public bool IsTheoreticallyConnected { get { return IsConnected; } }

        public int GameVersion { get { return ProjectSettings.GetGameVersion(); } }

        // Seconds the SmartFox client keeps trying to resume a dropped connection
        private const float RECONNECTION_SECONDS = 10f;

        private void Start()
        {
            OnStart();
        }

        private void Update()
        {
            // SmartFox queues its events. ProcessEvents dispatches them here, so every server
            // listener runs from Unity's Update.
            if (smartfox != null)
                smartfox.ProcessEvents();
        }

        private void OnDestroy()
        {
            OnShutdown();
        }

        protected virtual void OnStart()
        {
            smartfox = new SmartFox();
            // These listeners are added once. OnSmartFoxEvent then routes every event to the
            // server listeners.
            foreach (var type in smartfoxEvents)
                smartfox.AddEventListener(type, OnSmartFoxEvent);
            // The client registers with itself as owner, so any later registration by the client
            // for these names replaces these handlers.
            RegisterServerListener(this, "lobby.pong", OnLobbyPong);
            RegisterServerListener(this, "friends.matchList", OnFriendList);
            RegisterServerListener(this, "friends.requests", OnFriendRequests);
        }

        protected virtual void OnShutdown()
        {
            if (smartfox == null)
                return;
            // Listeners are removed before disconnecting, so events raised by the disconnect reach
            // no handler of a client being shut down.
            smartfox.RemoveAllEventListeners();
            if (smartfox.IsConnected)
                smartfox.Disconnect();
            smartfox = null;
        }

        public void Connect()
        {
            // OnStart must have run, and SetConfiguration should have set Host and Port.
            smartfox.Connect(Host, Port);
        }

        public void Disconnect()
        {
            if (IsConnected)
                smartfox.Disconnect();
        }

        public bool SendLogin()
        {
            // Returns false without sending when not connected. The answer arrives later as a
            // LOGIN or LOGIN_ERROR event.
            if (!IsConnected)
                return false;
            // The TalsaVik token serves as the SmartFox user name with an empty password, so
            // SetCredentials must run before this.
            smartfox.Send(new LoginRequest(TalsavikToken, string.Empty, Zone));
            return true;
        }

        public void SetCredentials(TalsavikCredentials credentials)
        {
            TalsavikToken = credentials.TalsavikToken;
        }

        public void SetConfiguration(TalsavikConfiguration configuration)
        {
            Host = configuration.Host;
            Port = configuration.Port;
            Zone = configuration.Zone;
        }

        public float GetReconnectionSeconds()
        {
            return RECONNECTION_SECONDS;
        }

        // Gives up resuming the dropped connection: the connection is lost
        public void AbortReconnection()
        {
            // Unlike Disconnect, this does not check IsConnected first.
            smartfox.Disconnect();
        }

        /// <summary>
        /// Tells the lobby the client is ready; the lobby then puts the player in its room.
        /// </summary>
        public bool RequestClientReady()
        {
            // Returns false and sends nothing before a login.
            if (!IsLoggedIn)
                return false;
            smartfox.Send(new ExtensionRequest("lobby.clientready", new SFSObject()));
            return true;
        }

        public static GameClient Get()
        {
            return Instance;
        }

        /// <summary>
        /// Asks for the profile of a user; the server's answer goes to onProfile, or without one opens the profile popup.
        /// </summary>
        public void RequestUserProfile(long idUser, Action<ISFSObject> onProfile = null)
        {
            // A fresh owner object per call keeps concurrent profile requests for different users
            // from replacing each other's handlers.
            object listener = new object();
            RegisterServerListener(listener, "user.profile", command =>
            {
                ISFSObject profile = (ISFSObject)command.SmartFoxEvent.Params["params"];
                // A profile for another user is ignored and this listener stays subscribed. It
                // goes only when the requested user's profile arrives.
                if (profile.GetLong("idUser") != idUser)
                    return;
                // Unregistering from inside the handler is allowed because AddServerCommand
                // dispatches over a copy of the list.
                UnregisterServerListener(listener, "user.profile");
                if (onProfile != null)
                    onProfile(profile);
                else
                    Node.CurrentScene.OpenPopup<PopupProfile>(p => p.Init(profile));
            });
            SFSObject parameters = new SFSObject();
            parameters.PutLong("idUser", idUser);
            smartfox.Send(new ExtensionRequest("user.profile", parameters));
        }

        public void RequestLobbyAction(string action, int? value, int? target)
        {
            ISFSObject parameters = new SFSObject();
            parameters.PutUtfString("action", action);
            // A null argument leaves its key out instead of sending a default.
            if (value.HasValue)
                parameters.PutInt("value", value.Value);
            if (target.HasValue)
                parameters.PutInt("target", target.Value);
            smartfox.Send(new ExtensionRequest("lobby.action", parameters));
        }

        /// <summary>
        /// Asks the store for the packs of a currency; "currency.packs" answers with them.
        /// </summary>
        // The payment method, country and zone, when given, go with the request; the answer carries the zone back.
        public void RequestCurrencyPacks(CurrencyType currencyType, string pm = null, string country = null, string zone = null)
        {
            ISFSObject parameters = new SFSObject();
            parameters.PutInt("currencyType", (int)currencyType);
            if (pm != null)
                parameters.PutUtfString("pm", pm);
            if (country != null)
                parameters.PutUtfString("country", country);
            if (zone != null)
                parameters.PutUtfString("zone", zone);
            smartfox.Send(new ExtensionRequest("currency.packs", parameters));
        }

        /// <summary>
        /// Asks the store for its items of an equipment type; "store.itemsByEquipmentType" answers with them.
        /// </summary>
        public void RequestItemsByEquipmentType(string equipmentType)
        {
            ISFSObject parameters = new SFSObject();
            parameters.PutUtfString("equipmentType", equipmentType);
            smartfox.Send(new ExtensionRequest("store.itemsByEquipmentType", parameters));
        }

        /// <summary>
        /// Collects today's daily bonus; "dailyBonus.collect" answers with the prize won on the wheel.
        /// </summary>
        public void CollectDailyBonus()
        {
            smartfox.Send(new ExtensionRequest("dailyBonus.collect", new SFSObject()));
        }

        /// <summary>
        /// Answers the mini-game's question with the answer at that position.
        /// </summary>
        public void RequestMiniGameAnswer(int answer)
        {
            ISFSObject parameters = new SFSObject();
            parameters.PutInt("answer", answer);
            smartfox.Send(new ExtensionRequest("minigame.answer", parameters));
        }

        /// <summary>
        /// Asks for the active tournament and the player's place in it; "tournament.next" answers.
        /// </summary>
        public void RequestTournamentNext()
        {
            smartfox.Send(new ExtensionRequest("tournament.next", new SFSObject()));
        }

        /// <summary>
        /// Asks for the games of a round of the active tournament; "tournament.info" answers.
        /// </summary>
        public void RequestTournamentInfo(int round)
        {
            ISFSObject parameters = new SFSObject();
            parameters.PutInt("idRound", round);
            smartfox.Send(new ExtensionRequest("tournament.info", parameters));
        }

        /// <summary>
        /// Registers the player in the active tournament; "tournament.join" answers.
        /// </summary>
        public void RequestTournamentJoin()
        {
            smartfox.Send(new ExtensionRequest("tournament.join", new SFSObject()));
        }

        /// <summary>
        /// Asks for the room of the player's game in the current round; the server puts the player in it.
        /// </summary>
        public void RequestRoomPlayTournament()
        {
            smartfox.Send(new ExtensionRequest("tournament.play", new SFSObject()));
        }

        /// <summary>
        /// The server's clock in milliseconds as the client knows it: the servers share this machine's clock.
        /// </summary>
        public long AdjustedServerTime { get { return TimeUtils.CurrentTimeMillis(); } }

        public bool SendLogout()
        {
            if (!IsLoggedIn)
                return false;
            smartfox.Send(new LogoutRequest());
            return true;
        }

        protected virtual void OnLogin(BaseEvent evt)
        {
            IsLoggedIn = true;
            var data = evt.Params["data"] as ISFSObject;
            // Missing data or missing keys give false, or 0 coins.
            isPlayerAdmin = data != null && data.ContainsKey("isAdmin") && data.GetBool("isAdmin");
            IsNewPlayer = data != null && data.ContainsKey("newPlayer") && data.GetBool("newPlayer");
            InitialCoins = data != null && data.ContainsKey("initialCoins") ? data.GetInt("initialCoins") : 0;
            ShowRatePopup = data != null && data.ContainsKey("ratePopup") && data.GetBool("ratePopup");
            // The tutorial needs both a new player and FeaturesTutorial, which is false unless a
            // subclass overrides it.
            showTutorial = FeaturesTutorial() && IsNewPlayer;
        }

        public bool IsNewPlayer { get; set; }
        public int InitialCoins { get; private set; }
        // The lobby may ask for a rating (once per game version)
        public bool ShowRatePopup { get; set; }
        // When the last campaigns were shown (seconds since the epoch); a campaign waits for the player leaving a game
        public long lastCampaignShowSeconds;
        public bool PendingShowLeaveGameCampaign { get; set; }

        public virtual bool FeaturesFriends()
        {
            return true;
        }

        public virtual bool FeaturesWelcomePopup()
        {
            return true;
        }

        public virtual bool FeaturesRatePopup()
        {
            return true;
        }

        // Players and games online, as the lobby's last pong told
        public int LastPLayers { get; private set; }
        public int LastGames { get; private set; }

        private void OnLobbyPong(ServerCommand command)
        {
            var data = (ISFSObject)command.SmartFoxEvent.Params["params"];
            // "games" and "players" must be present; "gifts" is optional and defaults to 0.
            LastGames = data.GetInt("games");
            LastPLayers = data.GetInt("players");
            Scene scene = GameController.GetCurrentScene();
            // No scene may be current, so the pong updates only the counters then.
            if (scene != null)
                scene.OnReceivedLobbyPong(LastGames, LastPLayers, data.ContainsKey("gifts") ? data.GetInt("gifts") : 0);
        }

        private void OnFriendList(ServerCommand command)
        {
            ISFSArray rows = ((ISFSObject)command.SmartFoxEvent.Params["params"]).GetSFSArray("fl");
            var friends = new List<Friend>();
            // Each friend gets its 1-based position in the list, i + 1.
            for (int i = 0; i < rows.Size(); i++)
                friends.Add(new Friend(rows.GetSFSArray(i), i + 1));
            Player.SetFriends(friends);
        }

        // The friend requests the player received ("r") and sent ("s"), rows as in the friend list
        private void OnFriendRequests(ServerCommand command)
        {
            var data = (ISFSObject)command.SmartFoxEvent.Params["params"];
            FriendListManager.Instance.SetRequests(FriendRows(data.GetSFSArray("r")), FriendRows(data.GetSFSArray("s")));
            // Requests can arrive while no scene is current; the notification refresh is skipped
            // then.
            if (Node.CurrentScene != null)
                Node.CurrentScene.UpdateNotifications();
        }

        private static List<Friend> FriendRows(ISFSArray rows)
        {
            var friends = new List<Friend>();
            for (int i = 0; i < rows.Size(); i++)
                friends.Add(new Friend(rows.GetSFSArray(i), i + 1));
            return friends;
        }

        /// <summary>
        /// Asks the server for a game: in the mode, for the players, in pairs (null: the server's choice); a room join follows.
        /// </summary>
        public void RequestPlayNow(string mode, int? players, bool? pairs)
        {
            ISFSObject parameters = new SFSObject();
            if (mode != null)
                parameters.PutUtfString("mode", mode);
            if (players.HasValue)
                parameters.PutInt("players", players.Value);
            if (pairs.HasValue)
                ((SFSObject)parameters).PutBool("pairs", pairs.Value);
            smartfox.Send(new ExtensionRequest("lobby.playnow", parameters));
        }

        // The mode of the last game created
        public int GetDefaultGameMode()
        {
            return UnityEngine.PlayerPrefs.GetInt("game.creategame.lastmode", 0);
        }

        // Invites a player to the player's game; options are further parameters of the invitation
        public void RequestInvite(string nickname, ISFSObject options)
        {
            ISFSObject parameters = options ?? new SFSObject();
            parameters.PutUtfString("nick", nickname);
            smartfox.Send(new ExtensionRequest("room.invite", parameters));
        }

        public void RequestInviteResponse(string inviter, bool accept)
        {
            ISFSObject parameters = new SFSObject();
            parameters.PutUtfString("inviter", inviter);
            ((SFSObject)parameters).PutBool("accept", accept);
            smartfox.Send(new ExtensionRequest("room.inviteResponse", parameters));
        }

        // "lobby.listUsers" answers with the users of the lobby
        public void RequestLobbyUsers()
        {
            smartfox.Send(new ExtensionRequest("lobby.listUsers", new SFSObject()));
        }

        // "ranking.ranking" answers with the ranking
        public void RequestRanking()
        {
            smartfox.Send(new ExtensionRequest("ranking.ranking", new SFSObject()));
        }

        // "friends.matchList" answers with the player's friends
        public void RequestFriendList(int start, int count)
        {
            ISFSObject parameters = new SFSObject();
            parameters.PutInt("start", start);
            parameters.PutInt("count", count);
            smartfox.Send(new ExtensionRequest("friends.matchList", parameters));
        }

        // The zone's server after the current one in the global property "hosts" ("host:port" ids), or null when there is no other
        public HostItem GetNextAvailableHost()
        {
            ArrayList hosts = GameController.GetGlobalArray("hosts");
            if (hosts == null)
                return null;
            // The current server as "host:port". IndexOf gives -1 when it is not listed, so the
            // search then starts at index 0.
            int current = hosts.IndexOf(Host + ":" + Port);
            // Visits every entry once, starting after the current one and wrapping. With 3 hosts
            // and current 1, it tries 2, 0, then 1.
            for (int i = 1; i <= hosts.Count; i++)
            {
                HostItem host = FindHostWithId(hosts[(current + i) % hosts.Count] as string);
                if (host != null && !host.IsCurrentHost())
                    return host;
            }
            return null;
        }

        // The SmartFox server of that id ("host:port"), or null if there is none
        public HostItem FindHostWithId(string id)
        {
            // For example, "somehost:9933" gives Host "somehost" and Port 9933. A null id, a
            // missing port, more than one colon, or a non-numeric port gives null.
            string[] parts = (id ?? string.Empty).Split(':');
            int port;
            if (parts.Length != 2 || !int.TryParse(parts[1], out port))
                return null;
            return new HostItem { Host = parts[0], Port = port };
        }

        private bool isPlayerAdmin;

        /// <summary>
        /// Whether the server's login data marks the player as an admin.
        /// </summary>
        public bool IsPlayerAdmin()
        {
            return isPlayerAdmin;
        }

        public enum AdminCommandType
        {
            KillConnection
        }

        public class AdminCommand
        {
            public AdminCommand(AdminCommandType type)
            {
                Type = type;
            }

            public AdminCommandType Type { get; private set; }
        }

        public void SendAdminCommand(AdminCommand command)
        {
            ISFSObject parameters = new SFSObject();
            // The command travels by enum member name, for example "KillConnection", so renaming a
            // member changes what the server receives.
            parameters.PutUtfString("type", command.Type.ToString());
            smartfox.Send(new ExtensionRequest("admin.command", parameters));
        }

        // The remote admin server (through which the maker's tools command a client) is not part of this client:
        // a flag stands in for it.
        private bool adminServerActive;

        public void StartAdminServer()
        {
            adminServerActive = true;
        }

        public void StopAdminServer()
        {
            adminServerActive = false;
        }

        public bool IsAdminServerActive()
        {
            return adminServerActive;
        }

        // The text of the room's game mode, from the settings the waiting room shows
        public virtual string InitGameModeText(string text)
        {
            return text;
        }

        // The player id of the room's owner (the room's variable "owner"), -1 if it has none
        public int GetRoomOwner()
        {
            var v = GetRoomVariable("owner");
            return v == null ? -1 : v.GetIntValue();
        }

        public bool IsPlayerRoomOwner()
        {
            // The owner's room player id is mapped to a TalsaVik id. An owner not cached by
            // SetCachedTalsavikId maps to 0.
            return GetTalsavikId(GetRoomOwner()) == IdUser;
        }

        // The player's TalsaVik id
        public long IdUser
        {
            get { return GetPlayerTalsavikId(); }
        }

        // The room's owner starts the game before the room is full; the others are asked ("game.start")
        public void RequestGameStart()
        {
            SendRoomRequest("game.start", new SFSObject());
        }

        // The player's answer to the owner's early start; a refusal cancels it ("game.startcancel")
        public void RequestGameConfirm(bool accept)
        {
            var parameters = new SFSObject();
            parameters.PutBool("accept", accept);
            SendRoomRequest("game.confirm", parameters);
        }

        // The room's owner chooses the partner of a pairs game
        public void RequestGamePartner(long talsavikId)
        {
            var parameters = new SFSObject();
            parameters.PutLong("tid", talsavikId);
            SendRoomRequest("game.partner", parameters);
        }

        public void RegisterServerListener(object owner, string name, Action<ServerCommand> handler)
        {
            List<ServerListener> listeners;
            if (!serverListeners.TryGetValue(name, out listeners))
                serverListeners[name] = listeners = new List<ServerListener>();

            // Owners are compared by reference.
            var listener = listeners.Find(l => l.Owner == owner);
            if (listener == null)
                listeners.Add(new ServerListener { Owner = owner, Handler = handler });
            else
                listener.Handler = handler;
        }

        public void UnregisterServerListener(object owner, string name)
        {
            List<ServerListener> listeners;
            if (serverListeners.TryGetValue(name, out listeners))
                listeners.RemoveAll(l => l.Owner == owner);
        }

        /// <summary>
        /// Hands the command to each listener subscribed to its name.
        /// </summary>
        public void AddServerCommand(ServerCommand command)
        {
            List<ServerListener> listeners;
            if (!serverListeners.TryGetValue(command.Name, out listeners))
                return;

            // Dispatch runs over a snapshot, so handlers may register or unregister during it.
            // Contains skips a listener removed by an earlier handler for the same command. A
            // listener added during dispatch is not called for this command.
            foreach (var listener in listeners.ToArray())
            {
                if (listeners.Contains(listener))
                    listener.Handler(command);
            }
        }

        // The first game's tutorial is shown (set at login for a new player, while the game has the feature)
        public bool showTutorial;

        // The last player status of the game room: the game scene replays it once it is up
        public ServerCommand CachedPlayerStatusCommand { get; private set; }

        /// <summary>
        /// Keyed by room player id and filled with talsavikIds by SetCachedTalsavikId. Entries are
        /// overwritten, never removed here.
        /// </summary>
        private readonly Dictionary<int, string> nicknames = new Dictionary<int, string>();

        protected virtual bool FeaturesTutorial()
        {
            return false;
        }

        public long GetPlayerTalsavikId()
        {
            return Player.UserVariables.TalsavikId;
        }

        private readonly Dictionary<int, long> talsavikIds = new Dictionary<int, long>();

        public void SetCachedTalsavikId(int playerId, long talsavikId, string nickname)
        {
            nicknames[playerId] = nickname;
            talsavikIds[playerId] = talsavikId;
        }

        // The TalsaVik id of a player of the room, 0 if unknown
        public long GetTalsavikId(int playerId)
        {
            long talsavikId;
            // Unknown player ids give 0.
            return talsavikIds.TryGetValue(playerId, out talsavikId) ? talsavikId : 0L;
        }

        public string GetNickname(int playerId)
        {
            string nickname;
            return nicknames.TryGetValue(playerId, out nickname) ? nickname : string.Empty;
        }

        // The lowest bet of a game (the game host's global "min_coins_game")
        public long MinCoinsGame
        {
            // Defaults to 0 when the host gives no such global.
            get { return GameController.GetGlobalInt("min_coins_game", 0); }
        }

        // A variable of the game room (its settings: fast, pairs, private, rounds, bet and bag coins, "r")
        private Sfs2X.Entities.Variables.RoomVariable GetRoomVariable(string name)
        {
            Sfs2X.Entities.Room room = smartfox == null ? null : smartfox.LastJoinedRoom;
            return room == null ? null : room.GetVariable(name);
        }

        public ISFSObject GetRoomVariables(string name)
        {
            var variable = GetRoomVariable(name);
            return variable == null ? null : variable.GetSFSObjectValue();
        }

        public bool GetRoomFast() { var v = GetRoomVariable("fast"); return v != null && v.GetBoolValue(); }
        public bool GetRoomPairs() { var v = GetRoomVariable("pairs"); return v != null && v.GetBoolValue(); }
        public bool GetRoomPrivate() { var v = GetRoomVariable("private"); return v != null && v.GetBoolValue(); }
        /// <summary>
        /// Without a room or variable: 1 round, 0 coins, and false for every flag.
        /// </summary>
        public int GetRoomRounds() { var v = GetRoomVariable("rounds"); return v == null ? 1 : v.GetIntValue(); }
        /// <summary>
        /// The room stores coins as a double, and the cast truncates toward zero, so 150.9 gives
        /// 150.
        /// </summary>
        public long GetRoomBetCoins() { var v = GetRoomVariable("bet"); return v == null ? 0 : (long)v.GetDoubleValue(); }
        public long GetRoomBagCoins() { var v = GetRoomVariable("bag"); return v == null ? 0 : (long)v.GetDoubleValue(); }

        // The price of a tip to the stewardess (the game host's global "palomas_tip_price"; none: no tips)
        public int GetPalomasTipPrice()
        {
            // 0 when the host gives no such global.
            return GameController.GetGlobalInt("palomas_tip_price", 0);
        }

        public void PalomasTips()
        {
            SendRoomRequest("palomas.tips", new SFSObject());
        }

        public void RequestServerTimeUpdate()
        {
            smartfox.Send(new ExtensionRequest("server.time", new SFSObject()));
        }

        // Tells the game whether the player is away (the server plays for an away player)
        public void RequestManualAbsent(bool absent)
        {
            var parameters = new SFSObject();
            parameters.PutBool("a", absent);
            SendRoomRequest("game.manualAbsent", parameters);
        }

        public void RequestExitRoom(bool logout)
        {
            var parameters = new SFSObject();
            parameters.PutBool("logout", logout);
            SendRoomRequest("room.exit", parameters);
        }

        // Another game with the same players and bet
        public void RequestRepeat()
        {
            SendRoomRequest("game.repeat", new SFSObject());
        }

        public void RequestDoubleOrNothingStatus()
        {
            SendRoomRequest("doubleOrNothing.status", new SFSObject());
        }

        public void RequestDoubleOrNothingExecute()
        {
            SendRoomRequest("doubleOrNothing.execute", new SFSObject());
        }

        // A player's variables (nickname, ...): "lobby.userVariables" answers
        public void RequestBasicVariables(long talsavikId, string nickname)
        {
            var parameters = new SFSObject();
            parameters.PutLong("tid", talsavikId);
            parameters.PutUtfString("nick", nickname);
            smartfox.Send(new ExtensionRequest("lobby.basicVariables", parameters));
        }

        private void SendRoomRequest(string cmd, ISFSObject parameters)
        {
            // Sent to the last joined room, whose extension handles the command.
            smartfox.Send(new ExtensionRequest(cmd, parameters, smartfox.LastJoinedRoom));
        }

        private void OnSmartFoxEvent(BaseEvent evt)
        {
            // State flags change before dispatch, so listeners of the same event already see them.
            switch (evt.Type)
            {
                case SFSEvent.LOGIN:
                    OnLogin(evt);
                    break;
                case SFSEvent.LOGOUT:
                case SFSEvent.CONNECTION_LOST:
                    IsLoggedIn = false;
                    UserVariablesInitialized = false;
                    break;
                case USER_VARIABLES_INITIALIZED:
                    UserVariablesInitialized = true;
                    // Each UserVariablesInitialized event replaces the player's variables with a
                    // new set built from its params.
                    Player.UserVariables = new UserVariables(evt.Params);
                    break;
            }

            // Extension responses go out under their cmd, and everything else under the event
            // type. Listeners register with names like "lobby.pong" or SFSEvent.LOGIN.
            string name = evt.Type == SFSEvent.EXTENSION_RESPONSE ? (string)evt.Params["cmd"] : evt.Type;
            ServerCommand command = new ServerCommand(name, evt);
            // The last player status is kept for the game scene to replay. A room join clears it,
            // so a new room never replays the old room's status.
            if (name == "player.status")
                CachedPlayerStatusCommand = command;
            else if (name == SFSEvent.ROOM_JOIN)
                CachedPlayerStatusCommand = null;
            AddServerCommand(command);
        }
    }
}
