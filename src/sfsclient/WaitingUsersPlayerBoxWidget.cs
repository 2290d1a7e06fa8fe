/*
 * One seat box in a waiting room. It shows a player's level, nickname, win rate, achievements and
 * avatar, or a waiting placeholder when the seat has no player. The room owner can tick its
 * checkbox to ask that player to be their game partner.
 */
using Sfs2X.Entities;
using TaldaRio;
using TaldaRio.Extensions;
using UnityEngine;

public class WaitingUsersPlayerBoxWidget : Node {
  private UserVariables user;

  private bool hasAwoken;

  private CheckBox checkBoxSelect;

  private GameObject playerInfo;
  private GameObject waitingPlayer;

  /// <summary>
  /// Children are looked up before ShowSelect uses the checkbox, and user is created before
  /// SetEmptyUser clears it.
  /// </summary>
  protected override void OnAwake() {
    base.OnAwake();
    playerInfo = GetChildGameObject("PlayerInfo");
    waitingPlayer= GetChildGameObject("WaitingPlayer");

    checkBoxSelect = GetChildCheckBox("CheckboxSelect");

    ShowSelect(false);

    user = new UserVariables(0);

    SetEmptyUser();
    // Set last, so the SetEmptyUser call above only stores the empty user and writes no labels.
    hasAwoken = true;
  }

  protected override void OnStart() {
    base.OnStart();

    SetHost(false);

    checkBoxSelect.OnTouched = _ =>
    {
      RequestPartner();
    };
  }

  public void Init(int defaultZ) {
    this.defaultZ = defaultZ;
  }

  public void SetEmptyUser() {
    user.EmptyUser(0);
    SetPlayerData(user);
  }

  /// <summary>
  /// Always stores the user, but writes the labels only after OnAwake has finished.
  /// </summary>
  public void SetPlayerData(UserVariables user) {
    this.user = user;

    if (hasAwoken) {
      GetChildLabel("LabelLevel").text = user.Level.ToString();
      GetChildLabel("LabelNickname").text = GameController.Instance.Client.GetNickname(user.PlayerId);
      // Integer win rate: 7 wins in 9 games shows "77%". Zero games shows "0%" instead of
      // dividing.
      GetChildLabel("LabelWinValue").text = (user.GamesPlayed != 0 ? (user.GamesWon * 100 / user.GamesPlayed).ToString() : "0") + "%";
      GetChildLabel("LabelAchievementsValue").text = user.AchievementsWon.ToString() + "/" + user.AchievementsTotal.ToString();

      SetAvatar(user.TalsavikId);
      // A TalsavikId of 0 marks an empty seat and swaps the player info for the waiting
      // placeholder.
      ShowWaitingUser(user.TalsavikId == 0);
    }
  }

  public void SetHost(bool isHost) {
    GetChildSprite("SpriteHost").gameObject.SetActive(isHost);
  }

  public void ShowSelect(bool canSelect) {
    // The checkbox shows only when the current user owns the room and the caller allows selection.
    checkBoxSelect.gameObject.SetActive(GameClient.Instance.GetTalsavikId(gameClient.GetRoomOwner()) == gameClient.IdUser && canSelect);
  }

  public void SelectPartner(bool select) {
    checkBoxSelect.SetChecked(select, true);
  }

  public int GetPlayerId() {
    return user.PlayerId;
  }

  public bool IsUser() {
    return user.PlayerId >= 0;
  }

  /// <summary>
  /// An id of 0 leaves the current avatar in place.
  /// </summary>
  public void SetAvatar(long talsavikId) {
    if (talsavikId != 0) {
      AvatarRemoteSprite avatar = GetChildSprite("RemoteAvatar").GetComponent<AvatarRemoteSprite>();
      avatar.SetAvatarSprite(talsavikId, AvatarRemoteSprite.AvatarType.Auto, null);
    }
  }

  /// <summary>
  /// Sends a request only when the checkbox is visible and not yet checked, then always unchecks
  /// it, so the checked state is only set through SelectPartner.
  /// </summary>
  private void RequestPartner() {
    if (checkBoxSelect.gameObject.activeSelf && !checkBoxSelect.Checked) {
      gameClient.RequestGamePartner(user.TalsavikId);
    }
    checkBoxSelect.Uncheck(true);
  }

  public long GetTalsavikId() {
    return user.TalsavikId;
  }

  private void ShowWaitingUser(bool show) {
    waitingPlayer.SetActive(show);
    playerInfo.SetActive(!show);
  }


}
