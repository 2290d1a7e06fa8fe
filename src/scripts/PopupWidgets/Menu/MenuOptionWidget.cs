/*
 * Builds one entry of the options menu from a Hashtable of option data and decides what touching
 * it does. Init stores the owning menu and widens the background sprite when the option spans
 * several columns. It then calls ConfigureInterface, which sets the label, icon, checkbox state,
 * remote image or avatar, band sprite and notification badge, and ConfigurePressed, which binds
 * OnTouched. On each touch the handler switches on the option's "type" and passes its "name" (or
 * "link") to OpenPopup, OpenUrl, ToggleCheckBox, LaunchAction or OnTouchedWidget. OnAwake must run
 * before Init, because Init and its helpers use the child references that OnAwake looks up.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TaldaRio;
using TaldaRio.Extensions;
using TaldaRio.Tournaments;
using TalsaVikPlugin;

public class MenuOptionWidget : Button
{
    tk2dSprite spriteBackgroundColor;
    tk2dTextMesh labelTitle;
    tk2dSprite spriteIcon;
    CheckBox spriteIconCheckBox;
    /// <summary>
    /// Badge created in ConfigureInterface only when the option has notifications and the scene has
    /// a badge template; otherwise it stays null, which both Update...Count methods check before
    /// touching it.
    /// </summary>
    NotificationIcon notifyIcon;

    /// <summary>
    /// Owning menu, set by Init; it is closed after a room migration answers and when the friends
    /// option is touched.
    /// </summary>
    PopupMenuOptions metroMenu;

    /// <summary>
    /// Looks up the child widgets by name once; Init, the configure steps and the touch handlers
    /// all use these references.
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();

        labelTitle = GetChildLabel("LabelTitle");
        spriteBackgroundColor = GetChildSprite("SpriteBackgroundColor");
        spriteIcon = GetChildSprite("SpriteIcon");
        spriteIconCheckBox = GetChildCheckBox("SpriteIconCheckBox");
    }

    #region Metro Menu overriden functions

    /// <summary>
    /// offsetX is the extra width each additional column adds to the button; the option's own
    /// column_size defaults to 1 when absent.
    /// </summary>
    public void Init(PopupMenuOptions metroMenu, Hashtable optionData, int version, float offsetX)
    {
        this.metroMenu = metroMenu;

		int columnSize = optionData.GetInt("column_size", 1);

		if (columnSize > 1)
		{
			// Get the original width of the background sprite.
			float width = this.CurrentSprite.GetBounds().size.x;

			// Get the scale factor.
			float scale = (width + offsetX * (columnSize - 1)) / width;

			// Set the new sprite scale.
			Vector3 localScale = this.CurrentSprite.scale;
			// The x scale is multiplied rather than replaced, e.g. width 100, offsetX 50 and
			// columnSize 3 give (100 + 50 * 2) / 100 = 2, doubling the current x scale.
			localScale.x *= scale;
			this.CurrentSprite.scale = localScale;
		}

        // The same columnSize picks which SpriteDinamicIconNx child holds a remote image or
        // avatar, so it matches the width set above.
        ConfigureInterface(optionData, version, columnSize);
        ConfigurePressed(optionData);
    }
	#endregion		

    /// <summary>
    /// Every key falls back to an empty string or false when missing, so an option with few keys
    /// still configures; the five dynamic icon children start hidden and at most one is shown again
    /// below.
    /// </summary>
    void ConfigureInterface(Hashtable optionData, int version, int columnSize)
    {
        // Hide the dynamic sprites.
        for (int i = 1; i <= 5; ++i)
            GetChildGameObject("SpriteDinamicIcon" + i + "x").SetActive(false);

        string name = optionData.GetString("name", string.Empty);
        string title = optionData.GetString("title", string.Empty);
        string type = optionData.GetString("type", string.Empty);
        string def = optionData.GetString("default", string.Empty);
        // remote_resource is only used for checkbox options not named effects or music, as an
        // extra remote sprite on the checkbox.
        string remoteResource = optionData.Get<string>("remote_resource", string.Empty);
		bool hasNotification = optionData.GetBool("has_notifications", false);
        string notificationType = optionData.GetString("notification_type", string.Empty);

        // Configure label style and icon.
        if( !title.Equals(String.Empty) )
		{
            // For the button change room we need to change his appearance depeding on if exist a room with less concurrence.
            if( "changeRoom".Equals(name) )
            {
                // The changeRoom label is formatted with the next available host's name; when
                // there is no host the label text is left unchanged.
                HostItem host = gameClient.GetNextAvailableHost();
                if( host != null)
                {
                    this.labelTitle.text = Locales.Instance.Get( "PopupMenuOptions." + title, host.Name);
                }
            }
            else
            {
                labelTitle.text = Locales.Instance.Get("PopupMenuOptions." + title);
            }
            // The profile option gets an avatar instead of an icon further down, so no icon sprite
            // is set for it here.
            if (!"profile".Equals(name))
            {
                if ("checkbox".Equals(type))
                {
                    // Checkbox options show the checkbox child in place of the plain icon, using
                    // the same Metro<title>Icon sprite name.
                    this.spriteIcon.SetActive(false);
                    this.spriteIconCheckBox.SetActive(true);
                    this.spriteIconCheckBox.UpdateSprite("Metro" + title + "Icon", null);
                }
                else
                {
                    // The icon sprite name is built from the title, e.g. title X gives sprite
                    // MetroXIcon.
                    spriteIcon.SetSprite("Metro" + title + "Icon");
                    if ("widget".Equals(type) && "tournament".Equals(name))
                    {
                        // The tournament widget option gets a WidgetTournamentButton here;
                        // OnTouchedWidget later fetches it with GetComponent, so this step must
                        // run first.
                        this.gameObject.GetOrAddComponent<WidgetTournamentButton>();
                    }
                }
            }
        }
        else
        {
			// With no title both label and icon are hidden; a remote image for such an option gets
			// a locale folder in its URL below.
			labelTitle.SetActive(false); 
            spriteIcon.SetActive(false);
        }

		// Configure widget and icon externo/remote.
		GameObject spriteDinamicIconSize = GetChildGameObject("SpriteDinamicIcon" + columnSize + "x");
		// An external image takes priority over the profile avatar and the background colour, and
		// hides the coloured background.
		string remoteImageParamName = optionData.GetString("external_image", string.Empty);
		if (!remoteImageParamName.Equals(string.Empty))
		{
            spriteDinamicIconSize.SetActive(true);
			this.spriteBackgroundColor.SetActive(false);

			// The locale folder is added only when the option has no title, e.g. external_image
			// value P with no title gives .../menuMetro/P/<locale>.png, while with a title it
			// gives .../menuMetro/P.png.
			var remoteUrl =
				"graphicsResources/mobile/common/menuMetro/"
				+ remoteImageParamName
				+ (title != String.Empty ? string.Empty : "/" + LocaleCodes.ValidateLocaleImage(Locales.Instance.LocaleCode))
				+ ".png";
			// The version received by Init is passed to the download together with the Version
			// cache type.
			DownloadImage(
				remoteUrl,
				spriteDinamicIconSize, 
                DownloadController.CacheType.Version, version);
		}
        else if ("profile".Equals(name))
        {
            // The menu option must have an avatar widget instead of an icon.
            spriteDinamicIconSize.SetActive(true);
            
            this.spriteIcon.SetActive(false);
            this.spriteBackgroundColor.SetActive(false);

            // Shows the local player's own avatar in the sized dynamic icon child.
            spriteDinamicIconSize.GetComponent<AvatarRemoteSprite>().SetAvatarSprite(gameClient.GetPlayerTalsavikId());
        }
        else
        {	
			// Only "green" changes the sprite; any other value, including the default "blue",
			// keeps the sprite the background already has.
			var color = optionData.GetString("background", "blue");
			if (color == "green")
				spriteBackgroundColor.SetSprite ("MetroGreenMenuButton");
        }

		// Show iner band sprite
		this.GetChildSprite("SpriteBand").SetActive (optionData.GetBool("has_sprite_band", false));

        // Configure checkbox value.
        if (type.Equals("checkbox"))
        {
            // effects and music read their state from AudioManager; any other name is a user
            // settings key whose fallback is the option's "default" string converted by ToBool.
            switch( name )
            {
                case "effects":
                    this.spriteIconCheckBox.SetChecked( AudioManager.Instance.IsSfxEnabled(), true);
                    break;
                case "music":
                    this.spriteIconCheckBox.SetChecked( AudioManager.Instance.IsMusicEnabled(), true);
                    break;
                default:

                    if(!string.IsNullOrEmpty(remoteResource))
                    {
                        this.spriteIconCheckBox.AddRemoteSprite(
                            remoteResource,
                            DownloadController.CacheType.VersionMem);
                    }

                    this.spriteIconCheckBox.SetChecked( TaldaRio.UserSettings.UserSettingsManager.GetSettingsValue<bool>( name, def.ToBool() ) , true);
                    break;
            }
            
            // Background mirrors the checkbox, blue when checked and grey when not; ToggleCheckBox
            // applies the same rule on every touch.
            this.spriteBackgroundColor.SetSprite(this.spriteIconCheckBox.IsChecked() ? "MetroBlueMenuButton" : "MetroGrayMenuButton");
        }
        else
        {
            this.spriteIconCheckBox.SetActive(false);
        }

		if (hasNotification) 
		{
			// With no template no badge is created, but UpdateNotifications is still called below.
			if( Scene.CurrentScene.NotifyIconTemplate != null )
			{
				GameObject notificationIcon = GameObject.Instantiate(
					Scene.CurrentScene.NotifyIconTemplate);
				notificationIcon.name = name + "_IconPosition";
				notificationIcon.transform.parent = transform;
				if(CurrentSprite != null)
				{
					Bounds bounds = CurrentSprite.GetBounds();
					// Places the badge 15 units in from the top-right corner of the button
					// sprite's bounds.
					notificationIcon.transform.localPosition = new Vector3(bounds.max.x - 15, bounds.max.y - 15, 0);
				}
				notificationIcon.SetSortingLayerRecursively(this.GetSortingLayer()); 
				// Five sorting orders above the button so the badge draws over it.
				notificationIcon.IncSortingOrderRecursively(this.GetSortingOrder() + 5);
				this.notifyIcon = notificationIcon.GetComponent<NotificationIcon>();
				if( notificationType.Equals("friends") ) 
				{
					// Removing before adding keeps one subscription even if the same widget is
					// configured more than once.
					Scene.CurrentScene.OnGatherUnreadCount -= this.UpdateFriendsNotificationsCount; 
					Scene.CurrentScene.OnGatherUnreadCount += this.UpdateFriendsNotificationsCount; 
				}
				else if( notificationType.Equals("inbox") )
				{
					Scene.CurrentScene.OnGatherUnreadCount -= this.UpdateInboxNotificationsCount; 
					Scene.CurrentScene.OnGatherUnreadCount += this.UpdateInboxNotificationsCount; 
				} 
			}
			// Called after the count handler has been subscribed above.
			Scene.CurrentScene.UpdateNotifications(); 
		}
    }
    
    /// <summary>
    /// Handler for the scene's OnGatherUnreadCount: shows the badge only for a positive count, sets
    /// the number and returns the count to the scene.
    /// </summary>
    int UpdateFriendsNotificationsCount()
    {
    	int count = this.GetFriendsNotifications();
		if (this.notifyIcon != null)
		{
			this.notifyIcon.SetActive(count > 0);
			this.notifyIcon.SetCount(count); 
		}
		return count; 
    }

    /// <summary>
    /// Same as the friends handler, but counts unread inbox messages.
    /// </summary>
    int UpdateInboxNotificationsCount()
    {
    	int count = this.GetInboxNotifications();
		if (this.notifyIcon != null)
		{
			this.notifyIcon.SetActive(count > 0);
			this.notifyIcon.SetCount(count); 
		}
		return count; 
    }

	/// <summary>
	/// Sum of received and sent friend requests, or 0 when the friends feature is off, e.g. 2
	/// received and 1 sent gives 3.
	/// </summary>
	int GetFriendsNotifications()
	{
		return GameClient.Instance.FeaturesFriends() ? 
				  FriendListManager.Instance.ReceivedRequestList.Count() 
				+ FriendListManager.Instance.SentRequestList.Count() : 0;
	}

	int GetInboxNotifications()
	{
		return PSPluginController.Instance.InboxController.UnreadCount;
	}
	
    /// <summary>
    /// The handler keeps optionData and reads type and name again on every touch; any type other
    /// than the five cases does nothing.
    /// </summary>
    void ConfigurePressed(Hashtable optionData)
    {
        OnTouched = delegate (Button b)
        {
            switch (optionData.GetString("type", string.Empty))
            {
                case "popup":

                    OpenPopup (optionData.GetString ("name", string.Empty));
                    break;

                case "link":

                    OpenUrl(optionData.GetString("link", string.Empty));
                    break;
                
                case "checkbox":

                    ToggleCheckBox(optionData.GetString("name", string.Empty));
                    break;
                    
                    case "action":

                        LaunchAction(optionData.GetString("name", string.Empty));
                        break;

                    case "widget":

                        this.OnTouchedWidget(optionData.GetString("name", string.Empty));
                        break;
            }
        };
    }

    /// <summary>
    /// Relies on ConfigureInterface having added WidgetTournamentButton to this object for the
    /// tournament option.
    /// </summary>
    void OnTouchedWidget(string name)
    {
        if ("tournament".Equals(name))
        {
            this.gameObject.GetComponent<WidgetTournamentButton>().OnTouched(this);
        }
    }
    /// <summary>
    /// Names other than exit and changeRoom do nothing.
    /// </summary>
    void LaunchAction(string name)
    {
        switch (name)
        {
            case "exit":
                this.gameClient.lastCampaignShowSeconds = 0;
                // Inside a game scene exit goes through ExitGame; from any other scene the
                // connection is dropped with the go-to-login and clear-token flags set.
                GameScene currentScene = GameController.GetCurrentScene() as GameScene;
                if(currentScene != null )
                {
                	currentScene.ExitGame(true);
                }
                else
                {
                    GameController.Instance.Connection.ForceDisconnect(DisconnectionFlag.GoToLogin.True,
                            DisconnectionFlag.ClearToken.True, DisconnectionFlag.SfsOnly.False);
                }
                break;

            case "changeRoom":
                // Same next-host lookup that formats the label; with no host the touch does
                // nothing, and the menu closes only in the migration callback, whatever its
                // result.
                HostItem host = gameClient.GetNextAvailableHost();
                if (host != null)
                {
                    GameController.Instance.Connection.MigrateHost(host,
                        delegate (bool ok)
                        {
                            this.metroMenu.Close();
                        }
                    );
                }
                break;
        }
    }

    void OpenPopupPowerUps()
    {
        Scene.CurrentScene.RequestPowerUpItems(); 
    }
    
    /// <summary>
    /// An empty name returns at once, and names not listed in the switch do nothing.
    /// </summary>
    void OpenPopup(string name)
    {
		if (string.Empty.Equals(name))
		{
			return;
		}
		
        switch (name)
        {
            case "profile":
                gameClient.RequestUserProfile(gameClient.GetPlayerTalsavikId(), null);
                break;
            case "powerup_store":
	            OpenPopupPowerUps(); 
            
                break;

            case "coins_store":
                gameClient.RequestCurrencyPacks(CurrencyType.Coins);

                break;

            case "credits_store":
                gameClient.RequestCurrencyPacks(CurrencyType.Credits);

                break;
            // The menu closes even when the friends feature is off and no list is shown.
            case "friends":
                if (GameClient.Instance.FeaturesFriends())
                {
                    FriendListManager.Instance.WidgetFriendList.ShowWidget();
                }
                metroMenu.Close();
                break;

            case "options":
                this.OpenPopup<PopupConfiguration>(delegate(PopupConfiguration p)
                    {
                        p.Init();
                    },
                    null);

                break;

            case "notifications":
                //Open inbox.
                GameController.Instance.CurrentScene.OpenInbox();

                break;

            case "invite_friends":
                this.OpenPopup<PopupInviteFriends>(delegate(PopupInviteFriends p)
                    {
                        p.Init(null, null, null, null);
                    },
                    null);

                break;

            case "more_games":
                // Requests GameHost + /home/game/otherGames with the platform as the environment
                // parameter; the popup opens only on a successful response, whose body is parsed
                // as a JSON array, and a failure is only logged.
                Dictionary<string, string> more_games_params = new Dictionary<string, string>();
				more_games_params.Add( "environment", GameController.Instance.Platform);
                string url =  GameController.Instance.GameHost + "/home/game/otherGames"; 
                Debug.LogFormat("MoreGame URL: {0}", url);
                
                HTTPClient.Instance.Get(url,
                    more_games_params,
                    (response) =>
                    {
                        if (!response.HasError)
                        {
                            ArrayList games = XUPorterJSON.MiniJsonExtensions.arrayListFromJson(response.Data);
                            this.OpenPopup<PopupMoreGames>(delegate(PopupMoreGames p)
                            {
                                p.Init(games);
                            },
                            null);
                        }
                        else
                        {
                            Debug.LogError("Error requesting other games. Url: " + url + " Error: " + response.Error);
                        }
                    }, 30);
                break;

            case "ranking":
               GameClient.Instance.RequestRanking();
               break;
        }
    }

    /// <summary>
    /// The link is a locale key; its localized text is what opens in the web view.
    /// </summary>
    void OpenUrl(string link)
    {
        if (string.Empty.Equals(link))
        {
            return;
        }

        Utils.OpenInWebView(Locales.Instance.Get(link));
    }

    /// <summary>
    /// Flips the checkbox, recolours the background by the same blue/grey rule, then stores the new
    /// state: effects and music in AudioManager, any other name in user settings under that name.
    /// </summary>
    void ToggleCheckBox(string name)
    {
        
        if (string.Empty.Equals(name))
        {
            return;
        }
        
        this.spriteIconCheckBox.ToggleChecked();
        spriteBackgroundColor.SetSprite( this.spriteIconCheckBox.IsChecked() ?  "MetroBlueMenuButton" : "MetroGrayMenuButton" );
        
        switch( name )
        {
            case "effects":
                AudioManager.Instance.SetSfxEnabled( this.spriteIconCheckBox.IsChecked() );
                break;
            case "music":
                 AudioManager.Instance.SetMusicEnabled( this.spriteIconCheckBox.IsChecked() );
                break;
            default:
                TaldaRio.UserSettings.UserSettingsManager.SetSettingsValue(name, this.spriteIconCheckBox.IsChecked());
                break;
        }
    }
}
