/*
 * Checks lobby and game widgets that the server's data drives: the daily bonus calendar and prize
 * wheel, chat in lobby and game rooms, quiz answer buttons and the achievements bar. Each test
 * starts the saved returning account in the lobby, sets what the server will send, then taps with
 * Engine's touch input and waits on what is shown. The Tap helper fixes the press, release and
 * frame counts that every check after a tap relies on.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Sfs2X.Entities.Data;
using TaldaRio;
using TaldaRio.Model.Quiz;
using UnityEngine;
using Xunit;

public class DailyBonusChatQuizTests : GameHostTests
{
	// ana, saved on the device, past the lobby tutorial
	public DailyBonusChatQuizTests()
	{
		server.UseLobbyZone();
		server.UseLobbyExtensions();
		SaveReturningAna();
	}

	/// <summary>
	/// Taps at world x on the line y = 0: press for one frame, release, then run two more frames
	/// before the caller checks the result.
	/// </summary>
	private static void Tap(float x)
	{
		Engine.Touch(new Vector2(x, 0f));
		Engine.Frame();
		Engine.Release();
		Engine.Frames(2);
	}

	/// <summary>
	/// Builds the daily bonus payload: today's index under "day", five calendar entries as type "t"
	/// and amount "v", and the wheel prizes in slice order. The fifth entry is a chest with amount
	/// 0.
	/// </summary>
	private static ISFSObject DailyBonus(int today, params int[] wheel)
	{
		var days = new SFSArray();
		foreach (var (type, amount) in new[] { ("lobby.coins", 100), ("lobby.coins", 200), ("lobby.credits", 5), ("lobby.coins", 500), ("lobby.chest", 0) })
		{
			var day = new SFSObject();
			day.PutUtfString("t", type);
			day.PutInt("v", amount);
			days.AddSFSObject(day);
		}
		var prizes = new SFSArray();
		foreach (int prize in wheel)
			prizes.AddInt(prize);
		var data = new SFSObject();
		data.PutInt("day", today);
		data.PutSFSArray("days", days);
		data.PutSFSArray("wheel", prizes);
		return data;
	}

	[Fact]
	public void DailyBonusShowsTheCalendarAndTheWheelStopsOnThePrizeTheServerAnswers()
	{
		// Eight prizes for the eight slices; the server answers 5000, which is at index 5 in this
		// list.
		server.DailyBonus = DailyBonus(3, 100, 200, 500, 1000, 2000, 5000, 10000, 100000);
		server.DailyBonusPrize = 5000;
		StartInLobby();
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<PopupDailyBonus>() != null));
		PopupDailyBonus popup = Object.FindObjectOfType<PopupDailyBonus>();
		Engine.Frame();

		// With today set to 3, day 1 comes before today (collected), day 3 is today, day 4 is
		// tomorrow and day 5 holds the chest entry.
		Node collected = popup.GetChildWidget<Node>("Day1"), today = popup.GetChildWidget<Node>("Day3");
		Node tomorrow = popup.GetChildWidget<Node>("Day4"), chest = popup.GetChildWidget<Node>("Day5");
		Assert.Equal("Day 1", collected.GetChildLabel("LabelDayTitle").text);
		Assert.True(collected.GetChildSprite("RewardCheck").gameObject.activeSelf);
		Assert.False(collected.GetChildSprite("Reward").gameObject.activeSelf);
		// Day 3's entry is ("lobby.credits", 5), so the credits icon and the amount 5 show.
		Assert.Equal("myCreditsIcon", today.GetChildSprite("Reward").CurrentSprite.name);
		Assert.Equal("5", today.GetChildLabel("LabelAmount").text);
		Assert.Equal("Today", today.GetChildLabel("LabelToday").text);
		Assert.True(today.GetChildSprite("Arrow").gameObject.activeSelf);
		Assert.False(today.GetChildSprite("RewardCheck").gameObject.activeSelf);
		Assert.Equal("Tomorrow", tomorrow.GetChildLabel("LabelToday").text);
		// Day 4's entry is 500 coins; its reward sprite name carries the day number, and the day's
		// own box uses the unselected sprite.
		Assert.Equal("coinsDay4", tomorrow.GetChildSprite("Reward").CurrentSprite.name);
		Assert.Equal("boxDayUnselected", tomorrow.GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Equal("chestIcon", chest.GetChildSprite("Reward").CurrentSprite.name);
		// The chest entry hides both its amount and its today label.
		Assert.False(chest.GetChildLabel("LabelAmount").gameObject.activeSelf);
		Assert.False(chest.GetChildLabel("LabelToday").gameObject.activeSelf);

		DailyBonusRoulette roulette = popup.GetChildWidget<DailyBonusRoulette>("Roulette");
		// The eighth prize, 100000, is shown with a thousands separator.
		Assert.Equal("100,000", roulette.SliceList[7].GetChildLabel("Label").text);
		Transform wheel = roulette.GetChildTransform("Wheel");
		// The spin button is at x = 0, and it is disabled while the wheel turns.
		Tap(0f);
		Assert.True(roulette.SpinButton.Disabled);
		float last = -1f;
		// The wheel counts as stopped when its z angle is the same on two successive checks. last
		// starts at -1, which localEulerAngles, always in 0 to 360, cannot return, so the first
		// check never matches.
		Assert.True(Engine.RunUntil(() =>
		{
			float z = wheel.localEulerAngles.z;
			bool stopped = z == last;
			last = z;
			return stopped;
		}));
		// Once the wheel has stopped, the server has no daily bonus left to send.
		Assert.Null(server.DailyBonus);
		// Slices are 45 degrees apart (360 / 8). A stop at 225 degrees rounds to 5, and % 8 maps
		// 360 back to slice 0; the slice found must carry 5000.
		int slice = (int)System.Math.Round(last / 45f) % 8;
		Assert.Equal(5000, ((DailyBonuRouletteSlice)roulette.SliceList[slice]).Prize);
	}

	[Fact]
	public void AWheelOfAnotherSizeThanTheRouletteOnlyWarnsAndDoesNotSpin()
	{
		var warnings = new List<string>();
		// Collects the text of Unity warning logs so the size mismatch can be checked.
		Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Warning) warnings.Add(text); };
		// Three prizes against a roulette of eight slices.
		server.DailyBonus = DailyBonus(1, 100, 200, 500);
		StartInLobby();
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<PopupDailyBonus>() != null));
		PopupDailyBonus popup = Object.FindObjectOfType<PopupDailyBonus>();
		Engine.Frame();
		DailyBonusRoulette roulette = popup.GetChildWidget<DailyBonusRoulette>("Roulette");
		// The warning names both counts: 3 from the server and 8 expected.
		Assert.Contains(warnings, w => w.Contains("Server:3 expected:8"));
		// No prize text is written into the slices.
		Assert.Equal("", roulette.SliceList[0].GetChildLabel("Label").text);
		Tap(0f);
		// After the tap the button is still enabled and the wheel stays at angle 0.
		Assert.False(roulette.SpinButton.Disabled);
		Assert.Equal(0f, roulette.GetChildTransform("Wheel").localEulerAngles.z);
	}

	[Fact]
	public void ChatRollsUpAndDownAndShowsTheServersMessagesInItsLanguage()
	{
		// Chat starts rolled up, and a tap at x = 0 toggles it while no message is shown.
		Scene scene = StartInLobby();
		WidgetChat chat = scene.ChatWidget;
		Assert.False(chat.IsChatUnrolled);
		Tap(0f);
		Assert.True(chat.IsChatUnrolled);
		Assert.True(chat.GetChildGameObject("ChatLog").activeSelf);
		Tap(0f);
		Assert.False(chat.IsChatUnrolled);

		// Spanish first, then English: the es message is expected in neither the bubble nor the
		// log, the en one in both.
		server.Chat(Server.LOBBY_ROOM, (int)WidgetChat.CHAT_TYPES.TYPE_CHAT, "es", "luis", "hola");
		server.Chat(Server.LOBBY_ROOM, (int)WidgetChat.CHAT_TYPES.TYPE_CHAT, "en", "bob", "hello");
		Assert.True(Engine.RunUntil(() => chat.CurrentMessageBox != null));
		Assert.Equal("bob: hello", chat.GetChildLabel("LabelMessage").text);
		Assert.Equal("bob: hello", chat.GetChildLabel("LabelLog").text);
		Assert.True(chat.CurrentMessageBox.activeSelf);

		// Rolled up beside its message, the button reaches the menu button but leaves out the strip between its limits
		scene.MenuMetroButton.transform.position = new Vector3(3f, 0f, 0f);
		// The limits sit at 0.2 on either side of x = 0, and the menu button is at x = 3.
		chat.GetChildTransform("VirtualLimitLeft").position = new Vector3(-0.2f, 0f, 0f);
		chat.GetChildTransform("VirtualLimitRight").position = new Vector3(0.2f, 0f, 0f);
		// At x = 0, between the limits, the tap leaves the chat rolled up. At x = 2, between the
		// right limit and the menu button, it unrolls the chat and hides the message box. A second
		// tap at x = 2 keeps it open, and x = 0 rolls it up again.
		Tap(0f);
		Assert.False(chat.IsChatUnrolled);
		Tap(2f);
		Assert.True(chat.IsChatUnrolled);
		Assert.False(chat.CurrentMessageBox.activeSelf);
		Tap(2f);
		Assert.True(chat.IsChatUnrolled);
		Tap(0f);
		Assert.False(chat.IsChatUnrolled);
	}

	[Fact]
	public void TheGameChatAlsoShowsToastsInAnotherLanguage()
	{
		// The game table lets the server join the user to game1, which moves the client to the
		// game scene.
		server.UseGameTable();
		StartInLobby();
		server.JoinGameRoom(server.GetUser("ana"), "game1", new SFSObject());
		Assert.True(Engine.RunUntil(() => GameController.GetCurrentScene() is ParchisGameScene));
		WidgetChat chat = Node.CurrentScene.ChatWidget;
		server.Chat("game1", (int)WidgetChat.CHAT_TYPES.TYPE_CHAT, "es", "luis", "hola");
		// A toast in es is logged, though a chat in es is not. The log holds the toast and the en
		// chat on separate lines, while the bubble shows only the last chat.
		server.Chat("game1", (int)WidgetChat.CHAT_TYPES.TYPE_TOAST, "es", "pedro", "sale");
		server.Chat("game1", (int)WidgetChat.CHAT_TYPES.TYPE_CHAT, "en", "bob", "hi");
		Assert.True(Engine.RunUntil(() => chat.GetChildLabel("LabelMessage").text == "bob: hi"));
		Assert.Equal("pedro: sale\nbob: hi", chat.GetChildLabel("LabelLog").text);
	}

	[Fact]
	public void EachQuizAnswerShowsItsLetterAndTextAndSendsItsAnswer()
	{
		StartInLobby();
		// Three answers placed 2 units apart along x, so the tap at x = 2 hits index 1.
		GameObject view = Resources.Load<GameObject>("Widgets/WidgetQuizzAnswer");
		var answers = new List<WidgetQuizzAnswer>();
		for (int i = 0; i < 3; i++)
		{
			var answer = Object.Instantiate(view, Node.CurrentScene.transform).GetComponent<WidgetQuizzAnswer>();
			answer.transform.position = new Vector3(2f * i, 0f, 0f);
			// The index picks the letter (0 gives A), and the Position is what gets sent, so index
			// 1 sends 11.
			answer.Init(new QuizResponse { Text = "City " + i, Position = 10 + i }, i);
			answers.Add(answer);
		}
		Assert.Equal("C)", answers[2].GetChildLabel("LabelTitle").text);
		Assert.Equal("City 2", answers[2].GetChildLabel("LabelAnswer").text);
		Assert.Equal("A)", answers[0].GetChildLabel("LabelTitle").text);
		Tap(2f);
		Assert.True(Engine.RunUntil(() => server.MiniGameAnswers.Count > 0));
		// Exactly one answer reaches the server.
		Assert.Equal(new[] { 11 }, server.MiniGameAnswers);
	}

	[Fact]
	public void AchievementsBarShowsTheImagesLocksAndFadesTheUnachievedAndCallsBackOnATap()
	{
		StartInLobby();
		// Four images are keyed by each achievement's ImageUrl plus /1x/image.png.
		for (int i = 0; i < 4; i++)
			server.CdnFiles["achievements/" + i + "/1x/image.png"] = DownloadToastTests.Png(4, 4);
		// The first two are achieved and the last two are not.
		AchievementExt[] achievements = Enumerable.Range(0, 4).Select(i => new AchievementExt { ImageUrl = "achievements/" + i, Achieved = i < 2 }).ToArray();
		var tapped = new List<(AchievementExt, bool)>();
		// The bar is internal to the game: reached as its components are in a view, by name
		Component bar = Object.Instantiate(Resources.Load<GameObject>("Widgets/WidgetAchievementsBar"), Node.CurrentScene.transform).GetComponent("WidgetAchievementsBar");
		// The listener field and both methods are reached by reflection on the component's type;
		// the listener records each tapped achievement with the bool the bar passes.
		bar.GetType().GetField("ButtonListener").SetValue(bar, new System.Action<Button, AchievementExt, bool>((b, a, last) => tapped.Add((a, last))));
		bar.GetType().GetMethod("SetAchievements").Invoke(bar, new object[] { achievements });
		bar.GetType().GetMethod("SetLabelCategoryText").Invoke(bar, new object[] { "Games" });
		Node node = (Node)bar;
		// The wait lasts until all four holder buttons exist, since the images arrive over the
		// network.
		Assert.True(Engine.RunUntil(() => Enumerable.Range(0, 4).All(i => node.GetChildWidget<Button>("SpriteHolder" + i) != null)));

		for (int i = 0; i < 4; i++)
		{
			var image = (SpriteRenderer)node.GetChildWidget<RemoteSprite>("SpriteHolder" + i).RemoteRenderer;
			Assert.Equal(server.CdnFiles["achievements/" + i + "/1x/image.png"], image.sprite.texture.bytes);
			// Unachieved images are faded to alpha 0.33 and show a lock; no spinner is left once
			// the images have loaded.
			Assert.Equal(i < 2 ? 1f : 0.33f, image.color.a);
			Assert.Equal(i >= 2, node.GetChildGameObject("SpriteLock" + i).activeSelf);
			Assert.False(node.GetChildGameObject("SpriteSpinner" + i).activeSelf);
		}
		Assert.Equal("Games", node.GetChildPsLabel("LabelCategoryName").text);
		Assert.True(node.GetChildPsLabel("LabelCategoryName").gameObject.activeSelf);

		Button locked = node.GetChildButton("SpriteLock3");
		locked.OnTouched(locked);
		Button first = node.GetChildButton("SpriteHolder0");
		first.OnTouched(first);
		// Tapping the fourth lock reports that achievement with true, and tapping the first holder
		// reports it with false, in tap order.
		Assert.Equal(new[] { (achievements[3], true), (achievements[0], false) }, tapped);
	}
}
