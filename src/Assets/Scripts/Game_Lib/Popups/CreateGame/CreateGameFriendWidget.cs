/*
 * Shows one friend row in the game-creation popup and keeps it in step with the player's friend
 * list. Init stores the friend and subscribes to the friends-updated event. OnFriendsUpdated swaps
 * in the fresh friend record and redraws through UpdateWidget, and OnDie drops the subscription.
 * Depending on presence, the row shows a join checkbox read by IsSelected, or an action button
 * that moves to the friend's host or sends a platform invitation.
 */
using UnityEngine;
using TaldaRio;
using TaldaRio.Extensions;

public class CreateGameFriendWidget: Node {
    private Friend friend;
    private CheckBox joinCheckBox;
    private Button buttonAction;
    private tk2dTextMesh labelAction;
    private int widgetZ;

    protected override void OnAwake() {
        base.OnAwake();
        joinCheckBox = GetChildCheckBox("CheckBoxJoin");
        buttonAction = GetChildButton("ButtonAction");
        labelAction = GetChildLabel("LabelAction");
    }

    public void Init(Friend friend, int _widgetZ) {
        // Removing before adding keeps a repeated Init from subscribing the handler twice.
        gameClient.Player.OnFriendsUpdated -= OnFriendsUpdated;
        gameClient.Player.OnFriendsUpdated += OnFriendsUpdated;
        this.friend = friend;
        widgetZ = _widgetZ;
        UpdateWidget();
    }

    protected override void OnDie() {
        base.OnDie();
        // Unsubscribing here stops the player's event from calling into a destroyed widget.
        gameClient.Player.OnFriendsUpdated -= OnFriendsUpdated;
    }

    private void UpdateWidget() {
        GetChildSprite("ImageOnline").SetSprite(friend.Online ? "create_game-connected" : "create_game-disconnected");
        GetChildAvatar("ImageAvatar").InitImage(friend.TalsavikId, 0.4f, 0.4f, 0f, Vector3.zero, "Game popups", widgetZ + 2, null);
        GetChildLabel("LabelNickname").text = friend.GetDisplayName();

        CustomShader button_shader = buttonAction.GetComponent<CustomShader>();
        // There are three states: online and in a room shows only the checkbox, online without a
        // room shows the orange room-change button, and offline shows the blue invite button.
        if (friend.Online) {
            if (friend.Room != null) {
                joinCheckBox.SetActive(true);
                buttonAction.SetActive(false);
            } else {
                joinCheckBox.SetActive(false);
                buttonAction.SetActive(true);
                labelAction.text = Singleton<Locales, SingletonNoFeatures>.GetInstance().Get("PopupCreateGame.changeRoom");
                // When the preset cannot be loaded, the button keeps whatever shader preset it had
                // before.
                ShaderPreset preset = ShaderPreset.LoadOrNull("Buttons/SimpleButtonRoundOrange");
                if (preset != null) {
                    button_shader.SetPreset(preset);
                }
                // Assigning with = replaces the handler from an earlier redraw, so a friend whose
                // state changes never triggers both actions.
                buttonAction.OnTouched = delegate(Button button) {
                    RequestRoomChange();
                };
            }
        } else {
            joinCheckBox.SetActive(false);
            buttonAction.SetActive(true);
            labelAction.text = Singleton<Locales, SingletonNoFeatures>.GetInstance().Get("PopupCreateGame.invite");
            ShaderPreset preset = ShaderPreset.LoadOrNull("Buttons/SimpleButtonRoundBlue");
            if (preset != null) {
                button_shader.SetPreset(preset);
            }
            buttonAction.OnTouched = delegate(Button button) {
                RequestInvite();
            };
        }
    }

    public bool IsSelected() {
        return joinCheckBox.IsChecked();
    }

    /// <summary>
    /// Returns the raw nickname, not the display name shown in the label.
    /// </summary>
    public string GetNickname() {
        return friend.Nickname;
    }

    private void OnFriendsUpdated() {
        for (int i = 0; i < gameClient.Player.Friends.Count; i++) {
            Friend updated = gameClient.Player.Friends[i];
            // Friends are matched by TalsavikId; if none matches, the old record is kept and the
            // row is still redrawn.
            if (updated.TalsavikId == friend.TalsavikId) {
                friend = updated;
                break;
            }
        }
        UpdateWidget();
    }

    private void RequestInvite() {
        // Sends the localized invitation text to the friend's platform id, and the callback
        // discards the result.
        PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.GetInstance().FBController.SendInvitation(
            Singleton<Locales, SingletonNoFeatures>.GetInstance().Get("Facebook.Invitation"),
            new string[] { friend.PlatformId.ToString() },
            delegate(bool res) { });
    }

    private void RequestRoomChange() {
        if (friend != null && friend.Online) {
            HostItem host = gameClient.FindHostWithId(friend.Server);
            if (host != null) {
                // Migration happens only when the friend's server is another host. The same host
                // gives a neutral notice, while an unknown server or an offline friend gives an
                // error.
                if (!host.IsCurrentHost()) {
                    PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance.Connection.MigrateHost(host, null);
                } else {
                    ShowErrorMessage("RankingPlayerWidget.AlreadyInSameRoom", PopupError.FeedbackType.Neutral, true, null);
                }
            } else {
                ShowErrorMessage("RankingPlayerWidget.RoomNotAvailable", PopupError.FeedbackType.Error, true, null);
            }
        } else {
            ShowErrorMessage("RankingPlayerWidget.RoomNotAvailable", PopupError.FeedbackType.Error, true, null);
        }
    }
}
