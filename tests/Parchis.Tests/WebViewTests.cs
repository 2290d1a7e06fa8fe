using System;
using System.Collections;
using Sfs2X.Entities.Data;
using TaldaRio;
using TaldaRio.Extensions;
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
		server.UserPrefs["tok-ana"] = "{\"tutorial\":\"{\\\"step\\\":3}\"}";
	}

	private static Scene StartInLobby()
	{
		LoadEntryScene();
		Assert.True(Engine.RunUntil(() => Ready() && GameController.GetCurrentScene() is ParchisLobbyScene && UserConfigManager.Instance.UserConfig != null));
		Engine.Frames(2);
		return GameController.GetCurrentScene();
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
		Engine.Frames(15);
		Assert.Equal("https://example.org/help", web.Url);
		Assert.True(web.Visible);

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

		web.RaiseMessage("uniwebview://close");
		Engine.Frame();
		Assert.True(web.Stopped);
		Assert.False(scene.IsPopupOpen<PopupWebview>());

		Utils.OpenInWebView("https://example.org/terms");
		web = WebViewOf(scene.FindPopup<PopupWebview>());
		scene.TravelToScene("TestScene");
		Assert.True(web.Stopped);
	}

	[Fact]
	public void LobbyTutorialShowsItsStepsToAPlayerWithoutThemAndSavesTheStepAtTheFirstTap()
	{
		Scene lobby = StartInLobby();
		PopupLobbyTutorial tutorial = lobby.FindPopup<PopupLobbyTutorial>();
		tk2dTextMesh message = tutorial.GetChildLabel("MessageLabel");
		Assert.Equal("These are the players online", message.text);
		Assert.Equal("arrow", tutorial.GetChildSprite("ArrowSprite").CurrentSprite.name);
		Tap();
		Assert.Equal("and the games being played", message.text);
		Assert.Equal(1, UserConfigManager.Instance.UserConfig.Tutorial.Step);
		Assert.True(Engine.RunUntil(() => server.UserPrefs.ContainsKey("tok-ana")
			&& Equals(((string)server.UserPrefs["tok-ana"].FromJSONString()["tutorial"]).FromJSONString()["step"], 1L)));
		Tap();
		Assert.True(Engine.RunUntil(() => lobby.FindPopup<PopupLobbyTutorial>() != tutorial && lobby.FindPopup<PopupLobbyTutorial>() != null));
		Assert.Equal("Special offers show up here", lobby.FindPopup<PopupLobbyTutorial>().GetChildLabel("MessageLabel").text);
	}
}
