/*
 * Lays out the waiting room seats. InitWidget must run first: it creates one box per seat from the
 * prefab under the children "VirtualPositionPlayer1" to "VirtualPositionPlayerN". The later
 * methods fill those boxes with players, host marks and partner selections.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using TaldaRio;
using UnityEngine;

public class WaitingUsersPlayerWidget : Node {
  public GameObject WaitingUsersPlayerBoxWidget;

  private int maxUsers;

  private List<WaitingUsersPlayerBoxWidget> playerBoxes;

  protected override void OnAwake() {
    base.OnAwake();
    playerBoxes = new List<WaitingUsersPlayerBoxWidget>();
  }

  public void InitWidget(int maxUsers, int defaultZ) {
    this.maxUsers = maxUsers;
    this.defaultZ = defaultZ;

    for (int i = 0; i < maxUsers; i++) {
      GameObject virtualPosition = GetChildGameObject("VirtualPositionPlayer" + (i + 1));

      WaitingUsersPlayerBoxWidget playerBox =
        InstantiateObject(WaitingUsersPlayerBoxWidget, virtualPosition.transform).GetComponent<WaitingUsersPlayerBoxWidget>();
      playerBox.Init(defaultZ);

      playerBoxes.Add(playerBox);
    }
  }

  /// <summary>
  /// Keeps only entries with a nonzero TalsavikId, in their original order.
  /// </summary>
  private List<UserVariables> RealPlayers(List<UserVariables> playerList) {

    List<UserVariables> realPlayers = new List<UserVariables>();
    for (int i = 0; i < playerList.Count; i++) {
      if (playerList[i].TalsavikId != 0) {
        realPlayers.Add(playerList[i]);
      }
    }
    return realPlayers;
  }

  /// <summary>
  /// Starts at 1, so box 0 is never offered for selection. Boxes with a player show the checkbox,
  /// and every box except index 2 is checked: with four boxes, 1 and 3 are checked and 2 is not.
  /// </summary>
  public void UpdatePartner() {
    for (int i = 1; i < playerBoxes.Count; i++) {
      playerBoxes[i].ShowSelect(playerBoxes[i].GetTalsavikId() == 0 ? false : true);
      playerBoxes[i].SelectPartner(i != 2);
    }
  }

  public void UpdatePlayers(List<UserVariables> playerList) {
    // Two-seat rooms pack real players into the boxes in order and clear the rest. Larger rooms
    // put each player into the box at index Z and skip any Z beyond the box count.
    if (maxUsers == 2) {
      List<UserVariables> realPlayers = RealPlayers(playerList);
      for (int i = 0; i < playerBoxes.Count; i++) {
        if (i < realPlayers.Count) {
          playerBoxes[i].SetPlayerData(realPlayers[i]);
        } else {
          playerBoxes[i].SetPlayerData(new UserVariables(0));
        }
      }
    } else {
      for (int i = 0; i < playerList.Count; i++) {
        if (playerList[i].Z < playerBoxes.Count) {
          WaitingUsersPlayerBoxWidget playerBox = playerBoxes[playerList[i].Z];
          if (playerBox) {
            playerBox.SetPlayerData(playerList[i]);
          }
        }
      }
    }
  }

  /// <summary>
  /// Counts boxes whose PlayerId is 0 or more.
  /// </summary>
  public int GetNumPlayers() {
    int numPlayers = 0;
    for (int i = 0; i < maxUsers; i++) {
      WaitingUsersPlayerBoxWidget playerBox = playerBoxes[i];
      if (playerBox) {
        if (playerBox.IsUser()) {
          numPlayers++;
        }
      }
    }
    return numPlayers;
  }

  public void UpdateHost(int host) {
    for (int i = 0; i < maxUsers; i++) {
      WaitingUsersPlayerBoxWidget playerBox = playerBoxes[i];
      if (playerBox) {
        playerBox.SetHost(playerBox.GetPlayerId() == host);
      }
    }
  }

}
