/*
 * Exercises the popup stack of a Scene through the test Engine: showing popups, closing them by
 * touch, button, type or tag, travelling to another scene, routing touches to the topmost
 * container, and centring a dynamic mask. Most tests begin with NewScene, which clears Engine
 * state and runs one frame after creating the Scene. Tap plays a full press at the screen origin:
 * touch, one frame, release, then two frames, after which the assertions expect any popup the tap
 * closes to be gone. Popup.popusVisibleCount and Node.openWidgetContainers are static state,
 * checked after closes and travel.
 */
using TaldaRio;
using UnityEngine;
using Xunit;

public class PopupTests
{
	static Scene NewScene()
	{
		Engine.Reset();
		Scene scene = new GameObject("Scene").AddComponent<Scene>();
		Engine.Frame();
		return scene;
	}

	static void Tap()
	{
		Engine.Touch(Vector2.zero);
		Engine.Frame();
		Engine.Release();
		Engine.Frames(2);
	}

	[Fact]
	public void ErrorPopupShowsTextInColourOfItsTypeWithIconAndClosesOnNextTouch()
	{
		Scene scene = NewScene();
		// Each case pairs a feedback type with its icon sprite name and label colour. The same
		// message is shown in every pass, so the checks after Tap also show that the previous
		// popup did not linger into the next pass.
		var cases = new[] {
			(PopupError.FeedbackType.Error, "cross", new Color(0.98f, 0.05f, 0.033f)),
			(PopupError.FeedbackType.Ok, "visto", new Color(0.455f, 0.70f, 0.000f)),
			(PopupError.FeedbackType.Neutral, "info-checked", new Color(0.42f, 0.71f, 0.855f)) };
		foreach (var (type, icon, colour) in cases)
		{
			// The key is looked up and the label shows its text, as the next assertion checks.
			scene.ShowErrorMessage("RankingPlayerWidget.RoomNotAvailable", type);
			Engine.Frame();
			tk2dTextMesh label = scene.GetChildLabel("LabelText");
			Assert.Equal("The room is not available", label.text);
			Assert.Equal(colour, label.color);
			Assert.Equal(icon, scene.GetChildSprite("IconError").CurrentSprite.name);
			Tap();
			Assert.False(scene.IsPopupOpen<PopupError>());
			// A null label means the popup's children were destroyed, not merely hidden.
			Assert.Null(scene.GetChildLabel("LabelText"));
		}
	}

	[Fact]
	public void MaintenancePopupRetriesAndClosesExitsAndIgnoresTouchOutside()
	{
		Scene scene = NewScene();
		int retries = 0;
		// OpenPopup runs the lambda on the new popup; Init gets the retry callback, which counts
		// into retries.
		PopupMaintenance popup = scene.OpenPopup<PopupMaintenance>(p => p.Init(() => retries++));
		// A tap that hits no button leaves this popup open, unlike the error popup.
		Tap();
		Assert.True(scene.IsPopupOpen<PopupMaintenance>());
		// OnTouched is called directly, without touch routing. A quit is only recorded in
		// Engine.QuitRequested, so the test goes on.
		popup.GetChildButton("ButtonExit").OnTouched(null);
		Assert.True(Engine.QuitRequested);
		Button retry = popup.GetChildButton("ButtonRetry");
		retry.OnTouched(retry);
		Engine.Frame();
		Assert.Equal(1, retries);
		Assert.False(scene.IsPopupOpen<PopupMaintenance>());
		// Unity's overloaded == makes a destroyed component equal null, so this checks the popup
		// was destroyed.
		Assert.True(popup == null);
	}

	[Fact]
	public void UpdateVersionPopupOpensStorePageExitsAndIsNotClosable()
	{
		Scene scene = NewScene();
		PopupUpdateVersion popup = scene.OpenPopup<PopupUpdateVersion>(x => x.Init());
		Tap();
		Assert.True(scene.IsPopupOpen<PopupUpdateVersion>());
		popup.GetChildButton("ButtonUpdate").OnTouched(null);
		// The update button records the store URL built from the application identifier instead of
		// opening it.
		Assert.Equal(new[] { "market://details?id=" + Application.identifier }, Engine.OpenedUrls);
		popup.GetChildButton("ButtonExit").OnTouched(null);
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void PopupsStackAndCloseByTypeAndTag()
	{
		Scene scene = NewScene();
		// The last argument tags this instance, so ClosePopup can close it alone among popups of
		// the same type.
		PopupMaintenance first = scene.OpenPopup<PopupMaintenance>(p => p.Init(() => { }), null, "a");
		scene.OpenPopup<PopupMaintenance>(p => p.Init(() => { }), null, "b");
		PopupUpdateVersion top = scene.OpenPopup<PopupUpdateVersion>(x => x.Init());
		Assert.Equal(3, Popup.popusVisibleCount);
		// Closing the top popup leaves both maintenance popups below it open.
		top.Close();
		Engine.Frame();
		Assert.False(scene.IsPopupOpen<PopupUpdateVersion>());
		Assert.True(scene.IsPopupOpen<PopupMaintenance>());
		// The tag closes only the first one; the one tagged "b" stays.
		scene.ClosePopup<PopupMaintenance>("a");
		Engine.Frame();
		Assert.True(first == null);
		Assert.True(scene.IsPopupOpen<PopupMaintenance>());
		// Without a tag, the remaining popup of the type closes.
		scene.ClosePopup<PopupMaintenance>();
		Engine.Frame();
		Assert.False(scene.IsPopupOpen<PopupMaintenance>());
		Assert.Equal(0, Popup.popusVisibleCount);
		// Once every popup has closed, the scene is left as the only open container.
		Assert.Equal(new WidgetContainer[] { scene }, Node.openWidgetContainers);
	}

	[Fact]
	public void TravelLoadsSceneViewEndsOldNodesAndKeepsGameController()
	{
		Engine.Reset();
		GameController controller = new GameObject("GameController").AddComponent<GameController>();
		// A real scene is loaded instead of NewScene, and the GameController created before the
		// load is expected to outlive it.
		UnityEngine.SceneManagement.SceneManager.LoadScene("TestScene");
		Engine.Frame();
		Scene entry = Node.CurrentScene;
		entry.OpenPopup<PopupMaintenance>(p => p.Init(() => { }));
		// Travel runs over frames: IsTraveling is true until the new scene has loaded.
		entry.TravelToScene("TestScene");
		Assert.True(Traveler.IsTraveling);
		Engine.Frames(2);
		Assert.False(Traveler.IsTraveling);
		Assert.True(entry == null);
		Assert.Equal("TestScene", Node.CurrentScene.name);
		Assert.Equal(new WidgetContainer[] { Node.CurrentScene }, Node.openWidgetContainers);
		Assert.Equal(0, Popup.popusVisibleCount);
		// The controller survives both loads and is the one FindObjectOfType returns.
		Assert.Same(controller, Object.FindObjectOfType<GameController>());
		Assert.True(controller != null);
	}

	[Fact]
	public void TouchReachesOnlyTheButtonUnderItInTheTopmostContainer()
	{
		Scene scene = NewScene();
		int retries = 0;
		PopupMaintenance popup = scene.OpenPopup<PopupMaintenance>(p => p.Init(() => retries++));
		// The sprite gives the retry button something to hit-test against at the origin.
		popup.GetChildButton("ButtonRetry").gameObject.AddComponent<tk2dSprite>();
		PopupUpdateVersion top = scene.OpenPopup<PopupUpdateVersion>(x => x.Init());
		// The update popup on top takes the tap, so the retry button below it is not reached.
		Tap();
		Assert.Equal(0, retries);
		top.Close();
		Engine.Frame();
		// A touch at (3, 3) misses the retry button even though its popup is now on top.
		Engine.Touch(new Vector2(3f, 3f));
		Engine.Frame();
		Engine.Release();
		Engine.Frames(2);
		Assert.Equal(0, retries);
		// The same origin tap as before now reaches the retry button, which also closes the popup.
		Tap();
		Assert.Equal(1, retries);
		Assert.False(scene.IsPopupOpen<PopupMaintenance>());
	}

	[Fact]
	public void MaskCentresOnTheWorldBoxOfItsScaledSprites()
	{
		NewScene();
		GameObject mask = new GameObject("Mask");
		mask.AddComponent<tk2dSprite>();
		mask.AddComponent<TaldaRio.UI.ProceduralBounds>();
		GameObject child = new GameObject("Sprite");
		child.AddComponent<tk2dSprite>();
		child.transform.parent = mask.transform;
		child.transform.localPosition = new Vector3(10f, 0f, 0f);
		child.transform.localScale = new Vector3(2f, 2f, 1f);
		// The mask is added after its child sprite is positioned at local x 10 with scale 2, so
		// the box it centres on includes the scaled child.
		mask.AddComponent<WidgetMaskDinamic>();
		Engine.Frame();
		// Compared to three decimal places to allow for float rounding.
		Assert.Equal(5.475f, mask.transform.position.x, 3);
	}
}
