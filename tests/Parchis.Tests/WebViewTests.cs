/*
 * Tests of the web popup, the lobby's mini game view and the lobby tutorial. Each test logs Ana in
 * with a saved username, password and token that the server data accepts. Each web view is read
 * through WebViewStandIn.Of on the popup's WidgetWebview child. What the lobby opens depends on
 * the global property game.conf.lobby_webview_show and on the prefs stored under Ana's token.
 * Those prefs are JSON whose values are themselves JSON strings.
 */
using System;
using System.Collections;
using Sfs2X.Entities.Data;
using TaldaRio;
using TaldaRio.Extensions;
using TaldaRio.Scripts.Popups;
using TaldaRio.WebViewSDK;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Scene = TaldaRio.Scene;

// Web views: the web popup, the lobby's mini game and its admin URL edit; the lobby tutorial.
public class WebViewTests : GameHostTests
{
	public WebViewTests()
	{
		server.UseLobbyZone();
		server.Data.Accounts["ana"] = "secret";
		PlayerPrefs.SetString(TalsavikAuthentication.USERNAME_KEY, "ana");
		PlayerPrefs.SetString(TalsavikAuthentication.PASSWORD_KEY, "secret");
		PlayerPrefs.SetString(TalsavikAuthentication.TOKEN_KEY, "tok-ana");
		server.Data.Tokens["tok-ana"] = "ana";
	}

	// Ana's prefs on the server: past the whole lobby tutorial
	private void PastTheTutorial()
	{
		// The tutorial value is a JSON string nested inside the outer JSON, here with step 3.
		server.UserPrefs["tok-ana"] = "{\"tutorial\":\"{\\\"step\\\":3}\"}";
	}

	private static WebViewStandIn WebViewOf(PopupWebview popup)
	{
		return WebViewStandIn.Of(popup.GetChildWidget<WidgetWebview>("WidgetWebview"));
	}

	private static void Tap()
	{
		Engine.Touch(Vector2.zero);
		Engine.Frame();
		Engine.Release();
		Engine.Frames(2);
	}

	[Fact]
	public void WebPopupHidesUnderOtherPopupsAndOnPauseAndClosesOnTravelAndOnThePagesCloseMessage()
	{
		SceneManager.LoadScene("TestScene");
		Engine.Frame();
		Scene scene = Node.CurrentScene;
		Utils.OpenInWebView("https://example.org/help");
		WebViewStandIn web = WebViewOf(scene.FindPopup<PopupWebview>());
		// The view only becomes visible after some frames, so 15 frames are run before it is read.
		Engine.Frames(15);
		Assert.Equal("https://example.org/help", web.Url);
		Assert.True(web.Visible);

		// Opening any other popup hides the view, and it shows again some frames after that popup
		// closes.
		scene.ShowErrorMessage("RankingPlayerWidget.RoomNotAvailable", PopupError.FeedbackType.Error);
		Engine.Frame();
		Assert.False(web.Visible);
		scene.ClosePopup<PopupError>();
		Engine.Frames(15);
		Assert.True(web.Visible);

		Engine.ApplicationPause(true);
		Engine.Frame();
		Assert.False(web.Visible);
		Engine.ApplicationPause(false);
		Engine.Frames(15);
		Assert.True(web.Visible);

		// The page's close message stops the view and closes the popup.
		web.RaiseMessage("uniwebview://close");
		Engine.Frame();
		Assert.True(web.Stopped);
		Assert.False(scene.IsPopupOpen<PopupWebview>());

		Utils.OpenInWebView("https://example.org/terms");
		web = WebViewOf(scene.FindPopup<PopupWebview>());
		// Travelling to another scene stops a view that is still open.
		scene.TravelToScene("TestScene");
		Assert.True(web.Stopped);
	}

	[Fact]
	public void LobbyOpensTheMiniSlotsWithThePlayersParametersAndNoUrlEditForANonAdmin()
	{
		// The flag makes the lobby open the mini game.
		server.Data.GlobalProperties["game.conf.lobby_webview_show"] = true;
		PastTheTutorial();
		Scene lobby = StartInLobby();
		Assert.Null(lobby.FindPopup<PopupLobbyTutorial>());
		PopupMiniGameWebview popup = lobby.FindPopup<PopupMiniGameWebview>();
		Engine.Frames(15);
		WebViewStandIn web = WebViewOf(popup);
		Assert.True(web.Visible);
		// The path is the CDN URL plus /html5/minislots/index.html. The query carries the client's
		// token, game id, cache and game versions, sound, locale en and flags.
		Assert.Equal(ProjectSettings.GetCDNUrl() + "/html5/minislots/index.html", new Uri(web.Url).GetLeftPart(UriPartial.Path));
		Assert.EndsWith(string.Format("?talsavikToken={0}&gameID={1}&sound=true&version={2}&serverVersion={3}&gameVersion={4}&locale=en&animations=false&context=false",
			GameClient.Instance.TalsavikToken, GameClient.Instance.IdVideoGame, DownloadController.CacheVersion,
			GameController.Instance.DownloadController.CacheServerVersion, GameClient.Instance.GameVersion), web.Url);
		Assert.False(lobby.GetChildButton("ButtonEditUrl").gameObject.activeSelf);

		popup.CleanUpAndClose();
		Utils.OpenMiniGameView(PopupMiniGameWebview.MinigameType.MiniLocoSlot, null);
		Assert.EndsWith("/html5/minilocoslots/index.html", new Uri(WebViewOf(lobby.FindPopup<PopupMiniGameWebview>()).Url).GetLeftPart(UriPartial.Path));
	}

	[Fact]
	public void TheMiniGameOfAPlayerWhoseSavedPrefsHaveEffectsOffOpensWithoutSound()
	{
		server.Data.GlobalProperties["game.conf.lobby_webview_show"] = true;
		// Saved audio prefs with fx false turn the query's sound flag off.
		server.UserPrefs["tok-ana"] = "{\"tutorial\":\"{\\\"step\\\":3}\",\"audio\":\"{\\\"fx\\\":false}\"}";
		Scene lobby = StartInLobby();
		Assert.Contains("&sound=false&", WebViewOf(lobby.FindPopup<PopupMiniGameWebview>()).Url);
	}

	[Fact]
	public void AnAdminEditsTheMiniGameUrl()
	{
		server.Data.GlobalProperties["game.conf.lobby_webview_show"] = true;
		PastTheTutorial();
		var login = server.OnLogin;
		// Wraps the existing login handler and adds isAdmin to its answer, which shows the URL
		// edit button.
		server.OnLogin = (user, pass, data) =>
		{
			ISFSObject answer = login(user, pass, data);
			((SFSObject)answer).PutBool("isAdmin", true);
			return answer;
		};
		Scene lobby = StartInLobby();
		Button edit = lobby.GetChildButton("ButtonEditUrl");
		Assert.True(edit.gameObject.activeSelf);
		// Begins the edit, and the submitted keyboard text becomes the view's new URL.
		edit.OnBeginTouch(edit);
		Engine.SubmitKeyboard("https://example.org/slots");
		Engine.Frame();
		Assert.Equal("https://example.org/slots", WebViewOf(lobby.FindPopup<PopupMiniGameWebview>()).Url);
	}

	[Fact]
	public void LobbyTutorialShowsItsStepsToAPlayerWithoutThemAndSavesTheStepAtTheFirstTap()
	{
		Scene lobby = StartInLobby();
		// the mini game's flag is off: the lobby opens none
		Assert.Null(lobby.FindPopup<PopupMiniGameWebview>());
		PopupLobbyTutorial tutorial = lobby.FindPopup<PopupLobbyTutorial>();
		tk2dTextMesh message = tutorial.GetChildLabel("MessageLabel");
		Assert.Equal("These are the players online", message.text);
		Assert.Equal("arrow", tutorial.GetChildSprite("ArrowSprite").CurrentSprite.name);
		Tap();
		Assert.Equal("and the games being played", message.text);
		// The first tap stores step 1 locally. The server's copy must be parsed twice, first the
		// prefs and then the tutorial string inside them, and its step comes back as the long 1.
		Assert.Equal(1, UserConfigManager.Instance.UserConfig.Tutorial.Step);
		Assert.True(Engine.RunUntil(() => server.UserPrefs.ContainsKey("tok-ana")
			&& Equals(((string)server.UserPrefs["tok-ana"].FromJSONString()["tutorial"]).FromJSONString()["step"], 1L)));
		Tap();
		// The second tap replaces the tutorial popup with a new one for the next steps.
		Assert.True(Engine.RunUntil(() => lobby.FindPopup<PopupLobbyTutorial>() != tutorial && lobby.FindPopup<PopupLobbyTutorial>() != null));
		Assert.Equal("Special offers show up here", lobby.FindPopup<PopupLobbyTutorial>().GetChildLabel("MessageLabel").text);
	}
}
