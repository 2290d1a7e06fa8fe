using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using GameServer;
using Sfs2X.Entities.Data;
using TaldaRio;
using TaldaRio.Tournaments;
using TaldaRio.WebViewSDK;
using TalsaVikPlugin;
using UnityEngine;
using Xunit;

// The options menu of the lobby and its tiles from the server's metro_properties, the popups they open,
// and the corner menu of the game view; "ana" is a returning player past the lobby tutorial.
public class MenuTests : GameHostTests
{
	/// <summary>
	/// The same list object sits in metro_properties, so tiles added after the constructor still
	/// reach the menu.
	/// </summary>
	private readonly List<object> tiles = new List<object>();

	public MenuTests()
	{
		server.UseLobbyZone();
		server.UseStore();
		server.UseMenuRequests();
		SaveReturningAna();
		server.Data.GlobalProperties["metro_properties"] = new Dictionary<string, object> { { "version", 2 }, { "height", 3 }, { "elements", tiles } };
	}

	private void AddTile(string type, string name, params object[] more)
	{
		// The title is the name; the label shows it as "PopupMenuOptions." + name, which Tile
		// looks up.
		var tile = new Dictionary<string, object> { { "type", type }, { "name", name }, { "title", name } };
		// The extra arguments are name/value pairs; an odd count makes more[i + 1] go out of
		// range.
		for (int i = 0; i < more.Length; i += 2)
			tile[(string)more[i]] = more[i + 1];
		tiles.Add(tile);
	}

	// The lobby's menu button opens the menu; its grid starts at (-300, 200), 200 between columns
	private static PopupMenuOptions OpenMenu(bool logIn = true)
	{
		if (logIn)
		{
			LoadEntryScene();
			Assert.True(Engine.RunUntil(Ready));
		}
		// One more frame so the lobby is built before its menu button is looked up.
		Engine.Frame();
		Scene lobby = GameController.GetCurrentScene();
		Assert.True(lobby.IsLobby);
		Button menuButton = lobby.GetChildButton("ButtonMenu");
		menuButton.OnTouched(menuButton);
		PopupMenuOptions menu = lobby.FindPopup<PopupMenuOptions>();
		// Columns are 200 apart (PosFirst to PosSecond) and rows step down by 200: the first row
		// is at y 200, the second at 0, the third at -200.
		menu.GetChildTransform("PosFirst").localPosition = new Vector3(-300, 200);
		menu.GetChildTransform("PosSecond").localPosition = new Vector3(-100, 200);
		Engine.Frame();
		return menu;
	}

	private static MenuOptionWidget Tile(PopupMenuOptions menu, string title)
	{
		// Single throws when no tile, or more than one, carries the title, so a duplicated tile
		// fails here.
		return menu.GetAllChildrenWidget<MenuOptionWidget>(menu.gameObject).Single(t => t.GetChildLabel("LabelTitle").text == "PopupMenuOptions." + title);
	}

	private static void Touch(Button button)
	{
		button.OnTouched(button);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void LobbyMenuShowsTheTilesForMobileTheLobbyAndThePlayersRightsInAGridAndTheAdminButtonOnlyToAnAdmin(bool admin)
	{
		if (admin)
			server.Data.Admins.Add("ana");
		// Filtering: the web tile and the tile for the game scene are dropped in the lobby, and
		// the "admin" tile stays only for an admin.
		AddTile("popup", "coins_store", "column_size", 2, "platform", "mobile");
		AddTile("popup", "invite_friends", "scene", "lobby");
		AddTile("action", "exit", "scene", "game");
		AddTile("popup", "more_games", "platform", "web");
		AddTile("popup", "ranking");
		AddTile("link", "help", "admin", true);
		AddTile("popup", "options", "scene", "all");
		PopupMenuOptions menu = OpenMenu();

		var shown = menu.GetAllChildrenWidget<MenuOptionWidget>(menu.gameObject).Select(t =>
			t.GetChildLabel("LabelTitle").text.Substring("PopupMenuOptions.".Length) + " " + t.transform.localPosition.x + "," + t.transform.localPosition.y);
		if (admin)
			Assert.Equal(new[] { "coins_store -200,200", "invite_friends -300,0", "ranking -100,0", "help -300,-200", "options -100,-200" }, shown);
		else
			Assert.Equal(new[] { "coins_store -200,200", "invite_friends -300,0", "ranking -100,0", "options -300,-200" }, shown);
		// The two-column tile is stretched over the second column
		Assert.Equal(201f, Tile(menu, "coins_store").CurrentSprite.scale.x);

		Button adminButton = menu.GetChildButton("ButtonAdminMenu");
		Assert.Equal(admin, adminButton.gameObject.activeSelf);
		if (admin)
		{
			Touch(adminButton);
			Assert.True(AdminMenu.IsOpen());
			AdminMenu.Close();
		}
	}

	[Fact]
	public void TilesOpenTheirPopupsLinksSwitchSoundsHoldTheTournamentButtonChangeRoomAndExit()
	{
		// A second server sharing the same data, so the changeRoom tile has another host to move
		// the player to.
		Server other = new Server();
		other.Data = server.Data;
		other.UseLobbyZone();
		other.Start();
		try
		{
			string[] hosts = { "127.0.0.1:" + server.SfsPort, "127.0.0.1:" + other.SfsPort };
			server.Data.SfsServers.AddRange(hosts);
			server.Data.GlobalProperties["hosts"] = hosts;
			string platform = ProjectSettings.GetPlatformLabel();
			server.OtherGames[platform] = new List<Dictionary<string, object>> { new Dictionary<string, object> { { "name", "Domino" }, { "storeId", "com.maker.domino" } } };
			// The CDN is the one of the server started last
			other.CdnFiles["graphicsResources/mobile/domino/icons/moregames/" + ScreenUtils.CurrentScreenStaticResourcesPlatform() + "/image.png"] = DownloadToastTests.Png(2, 2);
			var coins = new SFSObject();
			coins.PutInt("currencyType", (int)CurrencyType.Coins);
			coins.PutInt("amount", 5000);
			server.CurrencyPacks.Add(coins);
			var item = new SFSObject();
			item.PutUtfString("equipmentType", "powerup");
			item.PutUtfString("name", "Double dice");
			item.PutLong("price", 30);
			server.StoreItems.Add(item);
			ProjectSettings.GetInstance().FacebookSettings.DevAppId = "4242";
			ProjectSettings.ResetCache();
			FacebookStandIn.SetUpAccount("10", "fb-ana", DateTime.UtcNow.AddDays(60), "user_friends");
			// The key must match the invite popup's Graph query exactly, or no friends come back.
			FacebookStandIn.Graph["me/invitable_friends?fields=name,id,picture.width(100)&limit=1000"] = "{\"data\":["
				+ "{\"id\":\"f1\",\"name\":\"Eva\",\"picture\":{\"data\":{\"url\":\"" + server.HttpUrl + "/eva.png\"}}},"
				+ "{\"id\":\"f2\",\"name\":\"Luis\",\"picture\":{\"data\":{\"url\":\"" + server.HttpUrl + "/luis.png\"}}}]}";
			foreach (string name in new[] { "coins_store", "invite_friends", "more_games", "profile", "powerup_store" })
				AddTile("popup", name);
			AddTile("popup", "notifications", "has_notifications", true, "notification_type", "inbox");
			AddTile("link", "help", "link", "https://example.org/help");
			AddTile("checkbox", "effects");
			AddTile("checkbox", "music");
			AddTile("widget", "tournament");
			AddTile("action", "changeRoom");
			AddTile("action", "exit");
			PopupMenuOptions menu = OpenMenu();
			Scene lobby = GameController.GetCurrentScene();

			Touch(Tile(menu, "coins_store"));
			Assert.True(Engine.RunUntil(() => lobby.FindPopup<PopupStore>() != null));
			// One band, because only one coins pack is offered.
			Assert.Single(lobby.FindPopup<PopupStore>().GetAllChildrenWidget<StoreBandWidget>(lobby.FindPopup<PopupStore>().gameObject));

			Touch(Tile(menu, "invite_friends"));
			PopupInviteFriends invite = lobby.FindPopup<PopupInviteFriends>();
			var friends = invite.GetAllChildrenWidget<InviteFriendsFriendWidget>(invite.gameObject);
			Assert.Equal(new[] { "Eva", "Luis" }, friends.Select(f => f.GetChildLabel("LabelName").text));
			friends[0].GetComponent<CheckBox>().ToggleChecked();
			friends[1].GetComponent<CheckBox>().ToggleChecked();
			Touch(invite.GetChildButton("ButtonInvite"));
			// A single app request carrying both checked friends, in list order.
			Assert.Equal(new[] { "f1", "f2" }, FacebookStandIn.AppRequests.Single().To);

			Touch(Tile(menu, "more_games"));
			Assert.True(Engine.RunUntil(() => lobby.FindPopup<PopupMoreGames>() != null));
			MoreGamesWidget game = lobby.FindPopup<PopupMoreGames>().GetChildWidget<MoreGamesWidget>("MoreGamesWidget(Clone)");
			// The touch handler is set only once the game's icon has loaded; touching earlier does
			// nothing.
			Assert.True(Engine.RunUntil(() => game.OnTouched != null));
			Assert.Equal("PopupMoreGames.Domino", game.GetChildLabel("LabelName").text);
			Touch(game);
			// The store link is built from the storeId given for the platform.
			Assert.Contains("market://details?id=com.maker.domino", Engine.OpenedUrls);

			var profile = new SFSObject();
			profile.PutLong("idUser", GameClient.Instance.GetPlayerTalsavikId());
			profile.PutUtfString("nick", "Ana");
			profile.PutInt("level", 12);
			server.Profiles[GameClient.Instance.GetPlayerTalsavikId()] = profile;
			Touch(Tile(menu, "profile"));
			Assert.True(Engine.RunUntil(() => lobby.FindPopup<PopupProfile>() != null));
			Assert.Equal("Ana", lobby.FindPopup<PopupProfile>().GetChildLabel("LabelNickname").text);
			// Two profiles asked at once: each answer goes to its own request
			var eva = new SFSObject();
			eva.PutLong("idUser", 7);
			eva.PutUtfString("nick", "Eva");
			server.Profiles[7] = eva;
			ISFSObject first = null, second = null;
			// Both requests go out before either answer. Each callback must still get its own
			// profile, whatever order the answers land in.
			GameClient.Instance.RequestUserProfile(7, p => first = p);
			GameClient.Instance.RequestUserProfile(GameClient.Instance.GetPlayerTalsavikId(), p => second = p);
			Assert.True(Engine.RunUntil(() => first != null && second != null));
			Assert.Equal("Eva", first.GetUtfString("nick"));
			Assert.Equal("Ana", second.GetUtfString("nick"));
			Touch(Tile(menu, "powerup_store"));
			// Also waits for the item label, which appears only once the store answer has filled
			// the list.
			Assert.True(Engine.RunUntil(() => lobby.FindPopup<PopupPowerUps>() != null && lobby.FindPopup<PopupPowerUps>().GetChildLabel("LabelName") != null));
			Assert.Equal("Double dice", lobby.FindPopup<PopupPowerUps>().GetChildLabel("LabelName").text);

			// The inbox tile's badge shows the unread messages until the inbox is read
			PSPluginController.Instance.InboxController.UnreadCount = 2;
			// The badge shows the count only after UpdateNotifications passes it on.
			lobby.UpdateNotifications();
			NotificationIcon badge = Tile(menu, "notifications").GetChildWidget<NotificationIcon>("notifications_IconPosition");
			Assert.True(badge.gameObject.activeSelf);
			Assert.Equal("2", badge.GetChildLabel("LabelCount").text);
			Touch(Tile(menu, "notifications"));
			Assert.True(lobby.IsPopupOpen<PopupInbox>());
			Assert.False(badge.gameObject.activeSelf);

			Touch(Tile(menu, "help"));
			Assert.Equal("https://example.org/help", WebViewStandIn.Of(lobby.FindPopup<PopupWebview>().GetChildWidget<WidgetWebview>("WidgetWebview")).Url);

			Assert.True(AudioManager.Instance.IsSfxEnabled());
			Touch(Tile(menu, "effects"));
			// Each switch posts the prefs; the second post waits for the first, which could land after it
			Assert.True(Engine.RunUntil(() => server.UserPrefs["tok-ana"].Contains("\\\"fx\\\":false")));
			Touch(Tile(menu, "music"));
			Assert.False(AudioManager.Instance.IsSfxEnabled());
			Assert.False(AudioManager.Instance.IsMusicEnabled());
			Assert.True(Engine.RunUntil(() => server.UserPrefs["tok-ana"].Contains("\\\"music\\\":false")));
			// The music post also carries the effects switch, so the last post holds both
			// settings.
			Assert.Contains("\\\"fx\\\":false", server.UserPrefs["tok-ana"]);

			Assert.NotNull(Tile(menu, "tournament").GetComponent<WidgetTournamentButton>());

			Touch(Tile(menu, "changeRoom"));
			// The player is on the other server and gone from the first one.
			Assert.True(Engine.RunUntil(() => other.GetUser("ana") != null && Ready()));
			Assert.Null(server.GetUser("ana"));

			// false: no new login, just the lobby reached through the room change.
			menu = OpenMenu(false);
			Touch(Tile(menu, "exit"));
			Assert.True(Engine.RunUntil(() => GameController.GetCurrentScene() is LoginScene));
			Assert.False(GameClient.Instance.IsConnected);
		}
		finally
		{
			// Stopped even when an assertion fails, so its port and listeners do not leak into
			// later tests.
			other.Stop();
		}
	}

	[Fact]
	public void GameViewCornerMenuFansOutInRowsFoldsOnATouchOrBackHidesWhatItsFlagsTurnOffCountsTheUnreadAndTheMenuExits()
	{
		server.UseGameTable();
		AddTile("popup", "invite_friends", "scene", "lobby");
		AddTile("action", "exit", "scene", "game");
		// With in-app notifications on, the corner menu's badge counts the inbox and friend
		// requests.
		PSPluginController.Instance.PushController.EnableInAppNotifications = true;
		LoadEntryScene();
		Assert.True(Engine.RunUntil(() => GameController.GetCurrentScene() is BaseLobbyScene));
		SfsUser user = server.GetUser("ana");
		server.JoinGameRoom(user, "game1", new SFSObject());
		Assert.True(Engine.RunUntil(() => GameController.GetCurrentScene() is ParchisGameScene));
		Scene scene = GameController.GetCurrentScene();
		Engine.Frame();
		CornerMenu menu = scene.GetChildWidget<CornerMenu>("CornerMenu");

		// Three unread messages in the inbox and one friend request
		PSPluginController.Instance.InboxController.UnreadCount = 3;
		// One received request under "r" and no sent ones under "s".
		var request = new SFSArray();
		request.AddLong(7);
		request.AddUtfString("eva");
		request.AddUtfString("Eva");
		request.AddBool(true);
		var received = new SFSArray();
		received.AddSFSArray(request);
		var requests = new SFSObject();
		requests.PutSFSArray("r", received);
		requests.PutSFSArray("s", new SFSArray());
		server.Push(user, "friends.requests", requests);
		Assert.True(Engine.RunUntil(() => menu.NotifyIcon.gameObject.activeSelf));
		// 3 unread inbox messages + 1 friend request = 4.
		Assert.Equal("4", menu.NotifyIcon.GetChildLabel("LabelCount").text);

		string[] fanned = { "ButtonExitGame", "ButtonChat", "ButtonManualAbsent", "ButtonSettings", "ButtonInviteFriends", "ButtonInbox", "ButtonFriends" };
		// Distance of each button from the menu's centre, rounded to whole units.
		Func<IEnumerable<float>> distances = () => fanned.Select(b => (float)System.Math.Round(System.Math.Sqrt(((Vector2)menu.GetChildTransform(b).localPosition).sqrMagnitude)));
		Touch(menu);
		Engine.Frames(30);
		// The first five buttons fan out on a ring at 180, the inbox and friends buttons on an
		// outer row at 280.
		Assert.Equal(new float[] { 180, 180, 180, 180, 180, 280, 280 }, distances());
		Assert.Equal(Vector2.one, (Vector2)menu.GetChildTransform("ButtonFriends").localScale);
		Assert.False(menu.GetChildGameObject("ButtonTutorial").activeSelf);
		Assert.False(menu.GetChildGameObject("ButtonGetSocial").activeSelf);
		Assert.False(menu.NotifyIcon.gameObject.activeSelf);
		Assert.Contains(menu.GetComponent<CornerMenu.CornerMenuWidgetContainer>(), Node.openWidgetContainers);
		// The DIM overlay covers the screen while the menu is open and is removed when it folds.
		Assert.Equal(new Vector3(Screen.width, Screen.height, 1), GameObject.Find("DIM").transform.localScale);

		Touch(menu);
		Engine.Frames(30);
		Assert.All(distances(), d => Assert.Equal(0, d));
		Assert.Equal(Vector2.zero, (Vector2)menu.GetChildTransform("ButtonFriends").localScale);
		Assert.True(menu.NotifyIcon.gameObject.activeSelf);
		Assert.Null(GameObject.Find("DIM"));

		Touch(menu);
		Engine.Frames(30);
		Engine.PressKey(KeyCode.Escape);
		Engine.Frames(30);
		Assert.All(distances(), d => Assert.Equal(0, d));

		// Back while the menu still fans out folds it, and the menu takes touches again
		Touch(menu);
		Engine.Frames(5);
		Engine.PressKey(KeyCode.Escape);
		Engine.Frames(30);
		Assert.All(distances(), d => Assert.Equal(0, d));
		// Folding while the fan-out is still running must still leave the menu accepting touches.
		Assert.True(menu.ContainsPoint(menu.transform.position));

		// An option button folds the menu and does what the scene wires it to
		Touch(menu);
		Engine.Frames(30);
		Touch(menu.GetChildButton("ButtonExitGame"));
		Engine.Frames(30);
		Assert.All(distances(), d => Assert.Equal(0, d));
		Assert.True(scene.IsPopupOpen<PopupExitGame>());

		// The game view's menu holds the game's tiles; its exit asks through the exit popup too
		scene.ClosePopup<PopupExitGame>();
		Touch(scene.GetChildButton("ButtonMenu"));
		Engine.Frame();
		PopupMenuOptions options = scene.FindPopup<PopupMenuOptions>();
		// Only the exit tile: the invite tile is for the lobby only.
		Assert.Single(options.GetAllChildrenWidget<MenuOptionWidget>(options.gameObject));
		Touch(Tile(options, "exit"));
		Assert.True(scene.IsPopupOpen<PopupExitGame>());
	}
}
