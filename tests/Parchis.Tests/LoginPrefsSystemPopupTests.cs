/*
 * Covers getting into the lobby by phone or email code, Facebook and Google sign-in, loading the
 * player's prefs from the game host, and the system popup's buttons. The constructor clears the
 * saved codes and Google user, disconnects Google sign-in, turns on the server's lobby zone and
 * store, and adds ana's account. With no credentials saved, the entry scene ends on the login
 * scene, where the login tests begin. Dispose restores the culture, because the phone tests change
 * the current culture to decide the country code.
 */
using System;
using System.Collections;
using System.Globalization;
using FacebookAccountKit;
using Facebook.Unity;
using Google;
using Sfs2X.Entities.Data;
using TaldaRio;
using TaldaRio.Extensions;
using TaldaRio.UI.UITypes;
using UnityEngine;
using Xunit;

public class LoginPrefsSystemPopupTests : GameHostTests
{
	/// <summary>
	/// The culture in effect before any test changes it.
	/// </summary>
	private readonly CultureInfo culture = CultureInfo.CurrentCulture;

	public LoginPrefsSystemPopupTests()
	{
		// No codes and no Google user are left from an earlier test, so each sign-in path only
		// works once a test sets it up.
		AccountKitStandIn.Codes.Clear();
		GoogleSignInStandIn.User = null;
		// Ends any Google session that an earlier test opened.
		GoogleSignIn.DefaultInstance.Disconnect();
		server.UseLobbyZone();
		server.UseStore();
		server.Data.Accounts["ana"] = "secret";
	}

	public override void Dispose()
	{
		CultureInfo.CurrentCulture = culture;
		base.Dispose();
	}

	// The start with ana's account saved, up to the lobby
	private static void StartAsAna()
	{
		// These are the credentials an earlier login would have saved; the entry scene logs in
		// with them.
		PlayerPrefs.SetString(TalsavikAuthentication.USERNAME_KEY, "ana");
		PlayerPrefs.SetString(TalsavikAuthentication.PASSWORD_KEY, "secret");
		LoadEntryScene();
		Assert.True(Engine.RunUntil(Ready));
	}

	// The start with no account saved ends on the login scene, whose error is closed
	private static void StartOnLoginScene()
	{
		LoadEntryScene();
		// The wait also requires no running job, so the failed attempt is over before its error
		// popup is closed.
		Assert.True(Engine.RunUntil(() => GameController.GetCurrentScene() is LoginScene && !Connection.HasRunningJob()));
		GameController.GetCurrentScene().ClosePopup<PopupError>();
	}

	private static void Press(string button)
	{
		GameController.GetCurrentScene().GetChildButton(button).OnTouched(null);
		// One frame lets the button's action run before the caller looks at its result.
		Engine.Frame();
	}

	// The login scene's email or phone button opens the login popup
	private static PopupLogin OpenLoginPopup()
	{
		StartOnLoginScene();
		Press("ButtonEmail");
		// Null if the email button opened no login popup.
		return UnityEngine.Object.FindObjectOfType<PopupLogin>();
	}

	private bool InLobbyAs(string user)
	{
		// The server must also know the user, so this checks which identity the login reached and
		// not only that a login happened.
		return Ready() && GameController.GetCurrentScene() is BaseLobbyScene && server.GetUser(user) != null;
	}

	private static void Login(PopupLogin popup, string text)
	{
		// One field takes either an email address or a phone number.
		popup.GetChildWidget<TextField>("TextFieldMail").SetText(text);
		popup.GetChildButton("ButtonLogin").OnTouched(null);
		Engine.Frame();
	}

	private static PopupSystem OpenSystemPopup(Action<PopupSystem> init)
	{
		// The init callback configures the popup; a frame then lets it start.
		PopupSystem popup = GameController.GetCurrentScene().OpenPopup(init);
		Engine.Frame();
		return popup;
	}

	[Fact]
	public void LoginWithAPhoneSavesItWithTheCountryCodeAndTheConnectionRetriesWithIt()
	{
		// Under es-ES, the phone 600000000 is saved as "ES-600000000" with savedIsPhone 1. The
		// code registered for that key, "ak-1", is mapped by the server to cai, so the connection
		// enters as cai with the AccountKit login type.
		CultureInfo.CurrentCulture = new CultureInfo("es-ES");
		AccountKitStandIn.Codes["ES-600000000"] = "ak-1";
		server.Data.AccountKitCodes["ak-1"] = "cai";
		PopupLogin popup = OpenLoginPopup();

		Login(popup, "600000000");
		Assert.Equal("ES-600000000", PlayerPrefs.GetString("savedEmailOrPhone"));
		Assert.Equal(1, PlayerPrefs.GetInt("savedIsPhone"));
		Assert.True(Engine.RunUntil(() => InLobbyAs("cai")));
		Assert.Equal(TalsavikConnection.LoginType.AccountKit, Connection.CurrentLoginType);
	}

	[Fact]
	public void LoginRefusesTextsThatAreNoAddressForgetsAFailedPhoneAttemptAndLogsInWithAnEmail()
	{
		// The invariant culture has no country, which is why the bare phone number further down
		// fails.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		AccountKitStandIn.Codes["bea@mail.com"] = "ak-2";
		server.Data.AccountKitCodes["ak-2"] = "bea";
		PopupLogin popup = OpenLoginPopup();

		// Both the empty text and "ana.mail" give the bad-login error, and neither is saved.
		foreach (string text in new[] { "", "ana.mail" })
		{
			Login(popup, text);
			PopupError error = UnityEngine.Object.FindObjectOfType<PopupError>();
			Assert.Equal(Locales.Instance.Get("SignUpErrors.badLogin"), error.GetChildLabel("LabelText").text);
			error.Close();
			Engine.Frame();
		}
		Assert.False(PlayerPrefs.HasKey("savedEmailOrPhone"));

		// A phone whose country is unknown: an error, and the loading popup does not stay
		Login(popup, "600000000");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupError>());
		Assert.Null(UnityEngine.Object.FindObjectOfType<PopupLoading>());
		Assert.False(PlayerPrefs.HasKey("savedEmailOrPhone"));

		// An email is saved as typed, with savedIsPhone 0.
		Login(popup, "bea@mail.com");
		Assert.Equal("bea@mail.com", PlayerPrefs.GetString("savedEmailOrPhone"));
		Assert.Equal(0, PlayerPrefs.GetInt("savedIsPhone"));
		Assert.True(Engine.RunUntil(() => InLobbyAs("bea")));
	}

	[Fact]
	public void FacebookButtonShowsTheErrorWithNoAccountAndLogsInWithTheDevicesAccount()
	{
		// The Facebook path needs an app id; resetting the cache makes the new value take effect.
		// With no account set up, the first press ends in the Facebook error.
		ProjectSettings.GetInstance().FacebookSettings.DevAppId = "4242";
		ProjectSettings.ResetCache();
		StartOnLoginScene();
		Press("ButtonFacebook");
		Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<PopupError>() != null && !Connection.HasRunningJob()));
		Assert.Equal(Locales.Instance.Get("LoginScene.FacebookError"), UnityEngine.Object.FindObjectOfType<PopupError>().GetChildLabel("LabelText").text);
		GameController.GetCurrentScene().ClosePopup<PopupError>();

		// An account with user id "10" and token "fb-cai" that is still valid for 60 days; the
		// server maps the token to cai.
		FacebookStandIn.SetUpAccount("10", "fb-cai", DateTime.UtcNow.AddDays(60));
		server.Data.FacebookTokens["fb-cai"] = "cai";
		Press("ButtonFacebook");
		Assert.True(Engine.RunUntil(() => InLobbyAs("cai")));
		Assert.Equal(TalsavikConnection.LoginType.Facebook, Connection.CurrentLoginType);
	}

	[Fact]
	public void GoogleButtonStaysOnTheLoginSceneWhenCancelledAndLogsInWithTheDevicesAccount()
	{
		StartOnLoginScene();
		// With no Google user, the sign-in is cancelled and the login scene stays.
		Press("ButtonGooglePlus");
		Assert.True(Engine.RunUntil(() => !Connection.HasRunningJob()));
		Assert.True(GameController.GetCurrentScene() is LoginScene);

		GoogleSignInStandIn.User = new GoogleSignInUser { IdToken = "g-cai" };
		server.Data.GoogleTokens["g-cai"] = "cai";
		Press("ButtonGooglePlus");
		Assert.True(Engine.RunUntil(() => InLobbyAs("cai")));
		Assert.Equal(TalsavikConnection.LoginType.GooglePlus, Connection.CurrentLoginType);
	}

	[Fact]
	public void UserPrefsAreLoadedAfterLoginAndAnEmptyAnswerPostsTheDefaults()
	{
		StartAsAna();
		string token = GameClient.Instance.TalsavikToken;
		// After login, the client asks for prefs with its token. The server holds none, so the
		// client posts its defaults, the JSON of the UserConfig's raw hash, including the tutorial
		// and audio keys.
		Assert.True(Engine.RunUntil(() => server.UserPrefs.ContainsKey(token)));
		Hashtable posted = server.UserPrefs[token].FromJSONString();
		Assert.Equal(UserConfigManager.Instance.UserConfig.GetRawHash().ToJSONString(), server.UserPrefs[token]);
		Assert.True(posted.ContainsKey("tutorial") && posted.ContainsKey("audio"));

		// Prefs stored on the server are read, not replaced
		server.UserPrefs[token] = "{\"tutorial\":\"{\\\"step\\\":2}\"}";
		UserConfigManager.Instance.InitUserConfig();
		Assert.True(Engine.RunUntil(() => UserConfigManager.Instance.UserConfig.Tutorial.Step == 2));
		Assert.Equal("{\"tutorial\":\"{\\\"step\\\":2}\"}", server.UserPrefs[token]);

		// A request that fails (the game host out of reach) leaves the default prefs, which the mini game and tutorial wait for
		typeof(UserConfigManager).GetProperty("UserConfig").SetValue(UserConfigManager.Instance, null);
		ProjectSettings.GetInstance().GameSettings.DevGameHost = "http://127.0.0.1:1";
		ProjectSettings.ResetCache();
		UserConfigManager.Instance.InitUserConfig();
		Assert.True(Engine.RunUntil(() => UserConfigManager.Instance.UserConfig != null));
		// The default prefs start the tutorial at step 0.
		Assert.Equal(0, UserConfigManager.Instance.UserConfig.Tutorial.Step);
	}

	[Fact]
	public void SystemPopupAcceptsAsksForCoinPacksAndLinksFacebook()
	{
		ProjectSettings.GetInstance().FacebookSettings.DevAppId = "4242";
		ProjectSettings.ResetCache();
		var coins = new SFSObject();
		// Two packs, one for coins and one for credits; the server's answer further down holds
		// only the coins pack.
		coins.PutInt("currencyType", (int)CurrencyType.Coins);
		coins.PutInt("amount", 1000);
		var credits = new SFSObject();
		credits.PutInt("currencyType", (int)CurrencyType.Credits);
		server.CurrencyPacks.Add(coins);
		server.CurrencyPacks.Add(credits);
		StartAsAna();

		bool? accepted = null, remembered = null;
		// A simple message with a callback: the buy button reads Accept, and pressing it reports
		// accepted and remember as true and destroys the popup.
		PopupSystem popup = OpenSystemPopup(p => p.Init("Hello", PopupSystem.CustomType.SimpleMessage, null, true, (ok, remember) => { accepted = ok; remembered = remember; }));
		Assert.Equal(Locales.Instance.Get("Generic.Accept"), popup.GetChildLabel("ButtonBuyText").text);
		popup.GetChildButton("ButtonBuy").OnTouched(null);
		Engine.Frame();
		Assert.True(accepted);
		Assert.True(remembered);
		Assert.False(popup);

		ISFSArray packs = null;
		// Reads the "cp" array from the "currency.packs" answer.
		GameClient.Instance.RegisterServerListener(this, "currency.packs", cmd => packs = ((ISFSObject)cmd.SmartFoxEvent.Params["params"]).GetSFSArray("cp"));
		// With type 2, the buy button asks the server for currency packs; the answer holds one
		// pack worth 1000.
		popup = OpenSystemPopup(p => p.Init("No coins", 2));
		popup.GetChildButton("ButtonBuy").OnTouched(null);
		Assert.True(Engine.RunUntil(() => packs != null));
		Assert.Equal(1, packs.Size());
		Assert.Equal(1000, packs.GetSFSObject(0).GetInt("amount"));

		FacebookStandIn.SetUpAccount("10", "fb-ana", DateTime.UtcNow.AddDays(60));
		// The Facebook reminder hides the buy button. Its Facebook button switches the connection
		// to a Facebook login, after which the server has linked the "fb-ana" token to ana.
		popup = OpenSystemPopup(p => p.Init("Use Facebook", PopupSystem.CustomType.FacebookLoginReminer));
		Assert.False(popup.GetChildButton("ButtonBuy").gameObject.activeSelf);
		popup.GetChildButton("ButtonFacebook").OnTouched(null);
		Assert.True(Engine.RunUntil(() => Connection.CurrentLoginType == TalsavikConnection.LoginType.Facebook && Ready()));
		Assert.Equal("ana", server.Data.FacebookTokens["fb-ana"]);
	}

	[Fact]
	public void SystemPopupClosesTheLoadingPopupReportsCloseAndClosesItself()
	{
		// A bare scene on a new GameObject; the popups here need no server.
		TaldaRio.Scene scene = new GameObject("Scene").AddComponent<TaldaRio.Scene>();
		Engine.Frame();
		scene.OpenPopup<PopupLoading>();
		bool? accepted = null, remember = null;
		// Opening the system popup closes the loading popup that is already open.
		PopupSystem popup = scene.OpenPopup<PopupSystem>(p => p.Init("Hi", -1, "T", true, (a, r) => { accepted = a; remember = r; }));
		Engine.Frame();
		Assert.Null(UnityEngine.Object.FindObjectOfType<PopupLoading>());
		popup.GetChildButton("ButtonClose").OnTouched(null);
		// Close reports false for both accepted and remember.
		Assert.Equal(new bool?[] { false, false }, new[] { accepted, remember });

		// The final true makes the popup close itself. It is still open after 4.9 seconds and gone
		// 0.2 seconds and one frame later, so the close falls between those times.
		popup = scene.OpenPopup<PopupSystem>(p => p.Init("Bye", -1, null, false, null, false, null, true));
		// The frame count is the seconds divided by the engine's frame step, truncated.
		Engine.Frames((int)(4.9f / Engine.FrameStep));
		Assert.True(popup);
		Engine.Frames((int)(0.2f / Engine.FrameStep) + 1);
		Assert.False(popup);
	}
}
