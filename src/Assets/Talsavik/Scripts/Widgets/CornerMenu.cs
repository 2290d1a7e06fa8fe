/*
 * Runs a corner button that, when tapped, fans its enabled child buttons out in arcs over a screen
 * dim, then pulls them back on the next tap, an option tap or a back press. Each Open calls
 * RefreshOptionsButtons to choose which children show. Open then lays them out and starts their
 * animations. The transitionMutex counter holds one step per button plus one for the dim, and each
 * finished animation takes one off. While it is above zero, taps and hit tests are refused. A
 * badge built in OnAwake shows the summed unread count of child NotificationsButton widgets while
 * the menu is closed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TaldaRio;

public class CornerMenu : Button
{
	/// <summary>
	/// Closes the menu on a back press; Open enables it only after all its animations finish, and
	/// Close disables it at once.
	/// </summary>
	public class CornerMenuWidgetContainer : WidgetContainer
	{
		public override bool OnBackButtonPressed()
		{
			GetComponent<CornerMenu>().Close();
			return true;
		}
	}

	public delegate void OnMenuExpandDelegate(bool expand);
	public OnMenuExpandDelegate OnMenuExpand;

	public bool HasExitGameButton = false;
	public bool HasChatButton = false;
	public bool HasInviteFriendsButton = false;
	public bool HasFriendsButton = false;
	public bool HasManualAbsentButton = false;
	public bool HasAutoMarkButton = false;
	public bool HasInboxButton = false;
	public bool HasTutorialButton = false;
	public bool HasBoosterButton = false;
	public bool HasSettingsButton = false;
	public bool HasGetSocialButton = false;
	public bool HasSortingButton = false;
	public bool HasReorderButton = false;

	public float ButtonsRadius = 0f;
	public float MinRadius = 180;
	public int MaxButtonsInARow = 5;
	/// <summary>
	/// Target local offset of each shown option button, rebuilt on every refresh and filled with
	/// arc positions in Open.
	/// </summary>
	public Dictionary<Button, Vector2> OptionButtonPositions = new Dictionary<Button, Vector2>();

	public bool IsLeft = true;
	private bool isOpened;
	private GameObject dim;
	public NotificationIcon NotifyIcon { get; private set; }
	public Vector3 InitialNotificationPos { get; private set; }
	public int UnreadCount { get; private set; }
	public int MinSortingOrder { get; private set; }

	private List<Button> optionButtons;
    private CommunityNotificationsButton communityNotificationsButton;
	private WidgetContainer widgetContainer;

	/// <summary>
	/// Zero means idle; Open assigns it and Close adds to it, so steps still pending from Open stay
	/// counted.
	/// </summary>
	private int transitionMutex;
	/// <summary>
	/// Widest option sprite found by the last refresh; it feeds the radius formula in Open.
	/// </summary>
	private float maxButtonSize;

	private bool readyToProcessNotifications = false;
	private Transform initialParent;

	public void RefreshOptionsButtons ()
	{
		maxButtonSize = 0f;
		OptionButtonPositions.Clear ();

        communityNotificationsButton = GetChildWidget<CommunityNotificationsButton>("ButtonGetSocial");
        if (communityNotificationsButton != null)
        {
            communityNotificationsButton.SetActive(false);
        }

		optionButtons = GetAllChildrenWidget<Button> (this.gameObject);

		// Inbox also needs in-app notifications enabled, and because the flag is ANDed with
		// itself, once cleared it stays cleared on later refreshes.
		HasInboxButton = HasInboxButton && PersistentSingleton<TalsaVikPlugin.PSPluginController, ShowInHierarchy>.Instance.PushController.EnableInAppNotifications;
		HasGetSocialButton = false;
        HasFriendsButton = PersistentSingleton<GameClient, ShowInHierarchyNoSpawn>.Instance.FeaturesFriends();

		// Walks backwards so RemoveAt does not shift items not yet visited; a button whose name
		// matches a disabled option, ignoring case, is hidden and dropped.
		for (int i = optionButtons.Count - 1; i >= 0; i -- ){
			Button b = optionButtons[i];
			if (b.name.Equals ("ButtonExitGame", StringComparison.OrdinalIgnoreCase) && !HasExitGameButton ||
			    b.name.Equals ("ButtonChat", StringComparison.OrdinalIgnoreCase) && !HasChatButton ||
			    b.name.Equals ("ButtonInviteFriends", StringComparison.OrdinalIgnoreCase) && !HasInviteFriendsButton ||
                b.name.Equals("ButtonFriends", StringComparison.OrdinalIgnoreCase) && !HasFriendsButton ||
			    b.name.Equals ("ButtonManualAbsent", StringComparison.OrdinalIgnoreCase) && !HasManualAbsentButton ||
			    b.name.Equals ("ButtonAutoMark", StringComparison.OrdinalIgnoreCase) && !HasAutoMarkButton ||
			    b.name.Equals ("ButtonInbox", StringComparison.OrdinalIgnoreCase) && !HasInboxButton ||
			    b.name.Equals ("ButtonTutorial", StringComparison.OrdinalIgnoreCase) && !HasTutorialButton ||
			    b.name.Equals ("ButtonBooster", StringComparison.OrdinalIgnoreCase) && !HasBoosterButton ||
			    b.name.Equals ("ButtonSettings", StringComparison.OrdinalIgnoreCase) && !HasSettingsButton ||
			    b.name.Equals ("ButtonGetSocial", StringComparison.OrdinalIgnoreCase) && !HasGetSocialButton ||
			    b.name.Equals ("ButtonSorting", StringComparison.OrdinalIgnoreCase) && !HasSortingButton ||
			    b.name.Equals ("ReorderButton", StringComparison.OrdinalIgnoreCase) && !HasReorderButton ){
				
				b.SetActive (false);
				optionButtons.RemoveAt (i);
			}
		}

		// Collapses each kept button onto the menu's centre at zero scale, the start point for
		// Open's fan-out.
		foreach (Button b in optionButtons) {
			b.transform.localPosition = Vector2.zero;
			b.transform.localScale    = Vector2.zero;
			OptionButtonPositions.Add (b, b.transform.localPosition);
			maxButtonSize = Mathf.Max (maxButtonSize, b.CurrentSprite.GetBounds ().size.x);
		}

		foreach (Button b in optionButtons) {
			// Unregister to be sure. We don't need to register again after changing scene, buttons listen sintaticaly won't change soon. 
			b.OnTouched -= OnOptionButtonTouched; 
			b.OnTouched += OnOptionButtonTouched;
		}
	}

	private void OnOptionButtonTouched(Button button)
	{
		Close ();
	}

	protected override void OnAwake ()
	{
		base.OnAwake ();

		// Kept so ResetParent can reattach the menu if it was moved under another transform.
		initialParent = transform.parent;

		// Removing before adding keeps the handler from being registered twice.
		Node.CurrentScene.OnNoticicationsUpdated -= UpdateUnreadCount;
		Node.CurrentScene.OnNoticicationsUpdated += UpdateUnreadCount;

		// register to listen corner menu container
		List<ICornerMenuButton> cornerMenuButtons = GetAllChildrenWidget<ICornerMenuButton> (gameObject);
		foreach (ICornerMenuButton c in cornerMenuButtons) {
			c.InitForMenu( this );
		}

		// The badge copies the menu's scale, sits at the SpriteUnreadVirtualPosition marker and is
		// drawn 20 orders above the menu in the same layer.
		if(Node.CurrentScene.NotifyIconTemplate != null) {
			Transform spriteUnreadVirtualPosition = GetChildTransform ("SpriteUnreadVirtualPosition");
			GameObject notifyIcon = Instantiate ( Node.CurrentScene.NotifyIconTemplate );
			notifyIcon.transform.parent = this.transform;
			notifyIcon.transform.localScale = new Vector3 (
				notifyIcon.transform.localScale.x * this.transform.localScale.x,
				notifyIcon.transform.localScale.y * this.transform.localScale.y, 
				notifyIcon.transform.localScale.z * this.transform.localScale.z);

			InitialNotificationPos = spriteUnreadVirtualPosition.localPosition;
			notifyIcon.transform.localPosition = InitialNotificationPos;

			notifyIcon.SetSortingLayerRecursively(this.GetSortingLayer());
			notifyIcon.IncSortingOrderRecursively(this.GetSortingOrder() + 20);

			NotifyIcon = notifyIcon.GetComponent<NotificationIcon> ();
		}
	}

	protected override void OnStart ()
	{
		OnTouched = delegate(Button button) {
			// Ignores taps while any open or close animation is still running.
			if (transitionMutex > 0) {
				return;
			}

			transitionMutex = 0;
			if (isOpened) {
				Close ();
			} else {
				Open ();
			}
		};

		// Starts disabled; Open enables it once its last animation finishes.
		widgetContainer = this.GetOrAddComponent<CornerMenuWidgetContainer> ();
		widgetContainer.enabled = false;

		// Until this point UpdateUnreadCount ignores events, so the first badge update happens
		// here.
		readyToProcessNotifications = true;
		UpdateUnreadCount (0);
		
		Node.CurrentScene.UpdateNotifications ();
	}

	public void ResetParent()
	{
		if ( initialParent != null && transform.parent != initialParent ) {
			transform.parent = initialParent;
		}
	}

	public void UpdateMinSortingOrder()
	{
		// The dim drawn at this order sits under every renderer in the menu's hierarchy, and the
		// chat roll button is placed one below it.
		MinSortingOrder = gameObject.GetLowestSortingOrderInChildren() - 4;
	}

	/// <summary>
	/// While open, any point counts as a hit except one on an option button, so a tap on empty
	/// screen reaches the toggle and closes the menu, and option buttons keep their own touches.
	/// Nothing is a hit during animations.
	/// </summary>
	public override bool ContainsPoint (Vector2 point)
	{
		if (transitionMutex != 0) {
			return false;
		}

		if (isOpened) {
			bool contained = base.ContainsPoint (point);
			if (!contained) {
				// test option buttons
				foreach (Button b in optionButtons) {
					if (b.ContainsPoint (point)) {
						return false;
					}
				}
			}
			return true;
		} else {
			return base.ContainsPoint (point);	
		}
	}

	public void UpdateUnreadCount(int newNotifications) {
		if (NotifyIcon != null && readyToProcessNotifications) {

			// UnreadCount records the argument, but the badge below is recomputed from the child
			// buttons.
			if (newNotifications != UnreadCount) {
				UnreadCount = newNotifications;
			}

			UpdateNotificationIcon ();
		}
	}

	private void UpdateNotificationIcon()
	{
		if (NotifyIcon != null) {
			List<NotificationsButton> notificationButtons = GetAllChildrenWidget<NotificationsButton> (gameObject);

			int notificationCount = 0;
			foreach (NotificationsButton n in notificationButtons) {
				notificationCount += n.GetUnreadCount ();
			}

			// The badge is hidden while the menu is open or when nothing is unread.
			NotifyIcon.SetActive (notificationCount > 0 && !isOpened);
			NotifyIcon.SetCount (notificationCount);
		}
	}

	private void Open()
	{
		// Runs before isOpened flips, so the menu hierarchy is raised by ChatBaseSortlingLayer
		// here and lowered again in Close.
		SortDrawOrder ();

		RefreshOptionsButtons ();

		if (Node.CurrentScene.ChatWidget != null) {
			Node.CurrentScene.ChatWidget.SetRollButtonSortingOrder (this.MinSortingOrder - 1);
		}

		// Each button's animation and the dim's fade-in take one step each; for example, 3 buttons
		// start it at 4.
		transitionMutex = optionButtons.Count + 1;

		AddDim ();

		RunAction (new NodeActionScaleTo (0.6f, 1.025f, 1.025f).SetInterpolator (new Interpolator.BounceOut ()));

		float radius = MinRadius;
		float customRadiusValue;
		// Without a set ButtonsRadius, the radius is the larger of the sprite width plus half the
		// widest option and 2 × slots × maxButtonSize / π, where slots is the button count plus
		// one, capped at MaxButtonsInARow plus one. For example, sprite 100, widest 80 and 3
		// buttons give max(140, 640/π ≈ 203.7), and then max with MinRadius 180 keeps 203.7.
		if (ButtonsRadius > 0)
			customRadiusValue = ButtonsRadius;
		else
			customRadiusValue = Mathf.Max (CurrentSprite.GetBounds ().size.x + maxButtonSize * 0.5f, (2 * (optionButtons.Count < MaxButtonsInARow ? optionButtons.Count + 1 : MaxButtonsInARow + 1)) * maxButtonSize / Mathf.PI);


		radius = Mathf.Max (radius, customRadiusValue);

		float additionalRadius = 0;
		int index = 0;
		// Each row takes MaxButtonsInARow buttons, while every further row adds 100 to the radius
		// and one to the angular divisor.
		int rowLenght = MaxButtonsInARow;

		for(int i = 0; i < optionButtons.Count; i ++){
			Button b = optionButtons[i];

			if (index >= MaxButtonsInARow){
				index = 0;
				additionalRadius += 100;
				rowLenght ++;
			}

			// The angle step is ±90° divided by the button count plus one, or by rowLenght plus
			// one once the count reaches rowLenght. Left menus turn right-pointing vectors
			// counterclockwise and right menus turn left-pointing ones clockwise, so both fan
			// upward; for example, 3 buttons on the left land at 22.5°, 45° and 67.5°.
			Vector3 position =
				(radius + additionalRadius) * (Quaternion.Euler(0,0,(IsLeft ? 90f : -90f) / (optionButtons.Count < rowLenght ? optionButtons.Count + 1 : rowLenght + 1) * (index + 1)) * (IsLeft ? Vector3.right : (Vector3) (-Vector2.right)))
			;

			OptionButtonPositions[b] = position;
			b.RunAction (
				new NodeActionParallel(
					new NodeActionMoveTo (0.6f, position).SetInterpolator (new Interpolator.BounceOut ()),
					new NodeActionScaleTo (0.6f, 1f, 1f).SetInterpolator (new Interpolator.BounceOut ())
				).OnFinish ((NodeAction a) => {
					transitionMutex--;
					// Only the last finishing animation enables the container.
					widgetContainer.enabled = transitionMutex == 0;
				})
			);

			// Callback on each option button
			CornerMenuButton cornerButton = b as CornerMenuButton;
			if (cornerButton != null) {
				cornerButton.OnCornerMenuExpand(true);
			}

			index ++;
		}

		isOpened = true;

		Node.openWidgetContainers.Add (widgetContainer);
		UpdateNotificationIcon ();

		if (OnMenuExpand != null) {
			OnMenuExpand (true);
		}
	}

	private void Close()
	{
		SortDrawOrder ();

		// Adds rather than assigns, so steps still running from Open stay counted; each button and
		// the dim fade-out then take one off.
		transitionMutex += optionButtons.Count + 1;

		// Disabled immediately rather than when the animations end.
		widgetContainer.enabled = false;

		RemoveDim ();

		RunAction (new NodeActionScaleTo (0.6f, 1f, 1f).SetInterpolator (new Interpolator.BounceOut ()));

		for(int i = 0; i < optionButtons.Count; i ++){
			Button b = optionButtons[i];
			b.RunAction (
				new NodeActionParallel(
					new NodeActionMoveTo (0.6f, Vector2.zero).SetInterpolator (new Interpolator.BounceOut ()),
					new NodeActionScaleTo (0.6f, 0f, 0f).SetInterpolator (new Interpolator.BounceOut ())
				).OnFinish ((NodeAction a) => {
					transitionMutex--;
					// Each finished button restores the chat roll button order that Open lowered.
					if (Node.CurrentScene.ChatWidget != null) {
						Node.CurrentScene.ChatWidget.ResetRollButtonSortingOrder ();
					}
				})
			);

			// Callback on each option button
			CornerMenuButton cornerButton = b as CornerMenuButton;
			if (cornerButton != null) {
				cornerButton.OnCornerMenuExpand(false);
			}
		}

		isOpened = false;
		Node.openWidgetContainers.Remove (widgetContainer);
		UpdateNotificationIcon ();

		if (OnMenuExpand != null) {
			OnMenuExpand (false);
		}
	}

	private void AddDim()
	{
		Color dimColor = new Color (10f/255f, 10f/255f, 10f/255f, 153f/255f);
		// A 1x1 texture at one pixel per unit makes a one-unit sprite, which the scale below
		// stretches to the camera's screen extents.
		Texture2D dimTexture = new Texture2D(1,1);
		dimTexture.SetPixel(0, 0, dimColor);
		dimTexture.Apply();

		dim = new GameObject();
		dim.name = "DIM";
		SpriteRenderer renderer = dim.AddComponent<SpriteRenderer>();
		Rect dimRect = new Rect(0f, 0f, dimTexture.width, dimTexture.height);
		Sprite dimSprite = Sprite.Create(dimTexture, dimRect, new Vector2(0.5f, 0.5f), 1f);
		renderer.sortingLayerName = gameObject.GetComponent<Renderer>().sortingLayerName;
		renderer.sortingOrder = MinSortingOrder;
		renderer.material.mainTexture = dimTexture;
		renderer.sprite = dimSprite;

		Color dimRendererColor = renderer.color;
		// Starts fully transparent so the fade-in can bring it up.
		dimRendererColor.a = 0f;
		renderer.color = dimRendererColor;

		Vector3 dimPosition = new Vector3 (0, 0, -1);
		dim.transform.position = dimPosition;
		tk2dCamera gameCamera = UnityEngine.GameObject.Find("GameCamera").GetComponent<tk2dCamera>();
		dim.transform.localScale = new Vector3(gameCamera.ScreenExtents.width, gameCamera.ScreenExtents.height, 1);

		Node node = dim.AddComponent<Node> ();
		// This fade-in's finish is the extra step counted in Open.
		node.RunAction (new NodeActionFadeIn (0.4f).OnFinish((NodeAction a) => {
			transitionMutex--;
			widgetContainer.enabled = transitionMutex == 0;
		}));
	}

	private void RemoveDim()
	{
		Component auxDim = this.GetComponent ("DIM");
		Node node = dim.GetComponent<Node> ();
		SpriteRenderer renderer = dim.GetComponent<SpriteRenderer> ();
		// After the fade-out, destroys the dim object along with the texture, sprite and renderer
		// material made for it, which are separate objects from the GameObject. Its finish is the
		// extra step counted in Close.
		node.RunAction (new NodeActionFadeOut (0.4f).OnFinish((NodeAction a) => {
			Destroy(dim);
			Destroy(auxDim);
			Destroy(renderer.sprite.texture);
			Destroy(renderer.sprite);
			Destroy(renderer.material);

			transitionMutex--;
		}));
	}

	private void SortDrawOrder()
	{
		gameObject.IncSortingOrderRecursively(isOpened ? -Node.CurrentScene.ChatBaseSortlingLayer : Node.CurrentScene.ChatBaseSortlingLayer);
		UpdateMinSortingOrder ();
	}

}
