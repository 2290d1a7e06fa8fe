using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using GameServer;
using Sfs2X.Entities.Data;
using TaldaRio;
using TaldaRio.Tournaments;
using TaldaRio.WebViewSDK;
using UnityEngine;
using Xunit;

// Issue 15: the options menu of the lobby and its tiles from the server's metro_properties, the popups they open,
// and the corner menu of the game view; "ana" is a returning player past the lobby tutorial.
public class MenuTests : GameHostTests
{
	private readonly List<object> tiles = new List<object>();

	public MenuTests()
	{
		server.UseLobbyZone();
		server.UseStore();
		server.UseMenuRequests();
		server.Data.Accounts["ana"] = "secret";
		PlayerPrefs.SetString(TalsavikAuthentication.TOKEN_KEY, "tok-ana");
		server.Data.Tokens["tok-ana"] = "ana";
		server.UserPrefs["tok-ana"] = "{\"tutorial\":\"{\\\"step\\\":3}\"}";
		server.Data.GlobalProperties["metro_properties"] = new Dictionary<string, object> { { "version", 2 }, { "height", 3 }, { "elements", tiles } };
	}

	private void AddTile(string type, string name, params object[] more)
	{
		var tile = new Dictionary<string, object> { { "type", type }, { "name", name }, { "title", name } };
		for (int i = 0; i < more.Length; i += 2)
			tile[(string)more[i]] = more[i + 1];
		tiles.Add(tile);
	}

	// The lobby's menu button opens the menu; its grid starts at (-300, 200), 200 between columns
	private static PopupMenuOptions OpenMenu()
	{
		LoadEntryScene();
		Assert.True(Engine.RunUntil(Ready));
		Engine.Frame();
		Scene lobby = GameController.GetCurrentScene();
		Assert.True(lobby.IsLobby);
		Button menuButton = lobby.GetChildButton("ButtonMenu");
		menuButton.OnTouched(menuButton);
		PopupMenuOptions menu = lobby.FindPopup<PopupMenuOptions>();
		menu.GetChildTransform("PosFirst").localPosition = new Vector3(-300, 200);
		menu.GetChildTransform("PosSecond").localPosition = new Vector3(-100, 200);
		Engine.Frame();
		return menu;
	}

	private static MenuOptionWidget Tile(PopupMenuOptions menu, string title)
	{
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
}
