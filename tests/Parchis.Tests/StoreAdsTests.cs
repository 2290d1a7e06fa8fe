/*
 * Runs the store, special offer and ad flows against the test game server from GameHostTests,
 * logged in with a saved test account. The constructor switches the current culture to invariant
 * and Dispose restores it; it also clears recorded Billing purchases and registers four currency
 * packs, three of coins and one of credits, each an SFSObject with optional discount or multiplier
 * fields. Each test starts through StartAsAna, which stores credentials, loads the entry scene and
 * runs until Ready. In these tests a purchase is recorded in Billing.Purchases and answered with
 * the failure message, which ErrorShown reads back.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using com.vidcoin.sdkandroid.extensions;
using com.vidcoin.unitybridge;
using GameServer;
using Sfs2X.Entities.Data;
using TaldaRio;
using TaldaRio.DeltaDNA;
using TaldaRio.UI.Widgets;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreAdsTests : GameHostTests
{
	/// <summary>
	/// The culture is captured when the test class is built, before the constructor changes it.
	/// </summary>
	private readonly CultureInfo culture = CultureInfo.CurrentCulture;

	public StoreAdsTests()
	{
		// Invariant culture formats thousands with commas, so text such as "9,000" compares the
		// same on any machine.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Billing.Purchases.Clear();
		server.UseLobbyZone();
		server.UseStore();
		server.Data.Accounts["ana"] = "secret";
		// The first pack gets a short "discount" of 14 and the second an int "multiplier" of 2;
		// the store rows below read both.
		AddPack(CurrencyType.Coins, 10000, "coins1", "0.99 EUR", p => p.PutShort("discount", 14));
		AddPack(CurrencyType.Coins, 50000, "coins2", "4.99 EUR", p => p.PutInt("multiplier", 2));
		AddPack(CurrencyType.Coins, 100000, "coins3", "9.99 EUR", p => { });
		AddPack(CurrencyType.Credits, 10, "credits1", "1.99 EUR", p => { });
	}

	public override void Dispose()
	{
		CultureInfo.CurrentCulture = culture;
		base.Dispose();
	}

	/// <summary>
	/// The store rows appear in the order the packs are added here; more adds a pack's optional
	/// fields before it is stored.
	/// </summary>
	private void AddPack(CurrencyType type, int amount, string uid, string price, System.Action<SFSObject> more)
	{
		var pack = new SFSObject();
		pack.PutInt("currencyType", (int)type);
		pack.PutInt("amount", amount);
		pack.PutUtfString("paymentUid", uid);
		pack.PutUtfString("price", price);
		more(pack);
		server.CurrencyPacks.Add(pack);
	}

	private static void StartAsAna()
	{
		PlayerPrefs.SetString(TalsavikAuthentication.USERNAME_KEY, "ana");
		PlayerPrefs.SetString(TalsavikAuthentication.PASSWORD_KEY, "secret");
		LoadEntryScene();
		Assert.True(Engine.RunUntil(Ready));
	}

	private static string ErrorShown()
	{
		PopupError error = Object.FindObjectOfType<PopupError>();
		// Returns null when no error popup is open, otherwise the popup's text.
		return error == null ? null : error.GetChildLabel("LabelText").text;
	}

	[Fact]
	public void NoCoinsOpensTheStoreWithARowPerCoinPackAndAPurchaseIsAnsweredUnpaid()
	{
		StartAsAna();
		PopupSystem noCoins = GameController.GetCurrentScene().OpenPopup<PopupSystem>(p => p.Init("No coins", 2));
		noCoins.GetChildButton("ButtonBuy").OnTouched(null);
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<PopupStore>() != null));
		StoreBandWidget[] rows = Object.FindObjectOfType<PopupStore>().GetComponentsInChildren<StoreBandWidget>();
		// Only the three coin packs become rows; the credits pack does not.
		Assert.Equal(3, rows.Length);

		// 14% off 10,000 rounds to 9,000: "+ 1,000" free
		Assert.Equal("Best offer", rows[0].GetChildLabel("LabelBestValue").text);
		Assert.Equal("+ 1,000", rows[0].GetChildLabel("LabelFreeValue").text);
		Assert.Equal("9,000", rows[0].GetChildLabel("NormalValuePanel/LabelValue").text);
		Assert.False(rows[0].GetChildGameObject("NewValuePanel").activeSelf);
		Assert.Equal("monedas1", rows[0].GetChildSprite("SpriteImage").CurrentSprite.name);
		Assert.Equal("0.99 EUR", rows[0].GetChildLabel("LabelPrice").text);
		// With multiplier 2 the new value is the pack amount, 50,000, and the old value is 50,000
		// / 2 = 25,000, shown with "2X1". The normal panel and the free label are hidden.
		Assert.Equal("50,000", rows[1].GetChildLabel("NewValuePanel/LabelValue").text);
		Assert.Equal("25,000", rows[1].GetChildLabel("LabelOldValue").text);
		Assert.Equal("2X1", rows[1].GetChildLabel("Label2x1").text);
		Assert.False(rows[1].GetChildGameObject("NormalValuePanel").activeSelf);
		Assert.False(rows[1].GetChildLabel("LabelFreeValue").gameObject.activeSelf);
		Assert.Equal("Top seller", rows[2].GetChildLabel("LabelBestValue").text);
		Assert.Equal("9.99 EUR", rows[2].GetChildLabel("LabelPrice").text);

		rows[0].GetComponent<TaldaRio.Button>().OnTouched(null);
		// The purchase is recorded as the pack's payment id with a "PLATFORM:" prefix.
		Assert.Equal(new[] { "PLATFORM:coins1" }, Billing.Purchases);
		Assert.Equal("The purchase could not be completed.", ErrorShown());
	}

	[Fact]
	public void SpecialOfferShowsAFirstCoinPackWhenTheStoreIsReadyAndBuysItUnpaid()
	{
		// The global property switches the sticker on, and a 1x1 PNG on the server's CDN lets its
		// background image download.
		server.Data.GlobalProperties["show_special_offer_sticker"] = true;
		server.CdnFiles["graphicsResources/mobile/parchis/widgets/special_offer_bg/1x/image.png"] = DownloadToastTests.Png(1, 1);
		StartAsAna();
		// The lobby's sticker, which the lobby shows a second after it is up
		var offer = GameController.GetCurrentScene().GetChildWidget<WidgetSpecialOffer>("WidgetSpecialOffer");
		tk2dTextMesh cost = offer.GetChildLabel("WidgetCostLabel");
		// The test waits for the cost text; it accepts either of the first two coin packs, so it
		// does not fix which one is offered. The reward shows the amount without separators.
		Assert.True(Engine.RunUntil(() => cost.text != null && cost.text != ""));
		Assert.Contains(cost.text + " " + offer.GetChildLabel("WidgetRewardLabel").text, new[] { "0.99 EUR 10000", "4.99 EUR 50000" });
		// Scale reaching one shows that the sticker has finished appearing.
		Assert.True(Engine.RunUntil(() => offer.transform.localScale == Vector3.one));

		offer.GetChildButton("ButtonOffer").OnTouched(null);
		// The purchase must be the pack whose price the sticker shows.
		Assert.Equal(cost.text == "0.99 EUR" ? "PLATFORM:coins1" : "PLATFORM:coins2", Billing.Purchases.Single());
		Assert.Equal("The purchase could not be completed.", ErrorShown());
		var sent = PSDeltaDNA.Instance.Events.Where(e => e.Key == "specialOfferButton").Select(e => e.Value.Params["specialOfferInteractionType"]);
		// The analytics events must arrive in this order: HIDE, SHOW, PRESS.
		Assert.Equal(new object[] { "HIDE", "SHOW", "PRESS" }, sent);

		// With the flag off the sticker goes at once
		GameController.Instance.OnReceivedGlobalProperties(new ArrayList());
		offer = Object.Instantiate(Resources.Load<GameObject>("Widgets/WidgetSpecialOffer")).GetComponent<WidgetSpecialOffer>();
		Engine.Frame();
		Assert.False(offer);
	}

	[Fact]
	public void AdControllerStartsVidCoinWithTheGameIdAndHasNoVideoToPlay()
	{
		// The game id from the global properties is the one handed to the ad SDK.
		server.Data.GlobalProperties["vidcoin_game_id"] = "vc-parchis";
		StartAsAna();
		bool? played = null;
		AdController.Instance.PlayAd("login", false, ok => played = ok);
		Assert.Equal("vc-parchis", VidCoin.getInstance().GameId);
		Assert.Equal("0", VCUnityBridge.INSTANCE.UserGameId);
		// played is non-null here, so the callback has already run by now, reporting false because
		// no video is available.
		Assert.False(played);
		Assert.False(AdController.Instance.ShowingAd());
	}
}
