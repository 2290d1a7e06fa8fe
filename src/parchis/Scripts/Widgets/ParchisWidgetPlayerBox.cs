using System.Collections.Generic;
using TaldaRio;
using UnityEngine;

/// <summary>
/// A seat's box at the Parchis table: the seat's colour and the player's pawns, coloured in the player's own colour in
/// the new table mode and in the seat's basic colour in the classic one.
/// </summary>
public class ParchisWidgetPlayerBox : WidgetPlayerBox
{
	public PlayerColor Player;

	// The sprite of the player's pawns (empty: the standard pawn)
	public string PawnResource;

	private readonly List<ParchisPawn> pawns = new List<ParchisPawn>();
	private Color? userColor;

	public Color CurrentColor { get; private set; }

	public void RegisterPawn(ParchisPawn pawn)
	{
		pawns.Add(pawn);
		RefreshPlayerState();
	}

	public void SetPlayerColor(Color color)
	{
		CurrentColor = color;
		GetChildSprite("SpriteColor").color = color;
	}

	public void SetUserColor(Color color)
	{
		userColor = color;
		RefreshPlayerState();
	}

	public void RefreshPlayerState()
	{
		Color color = ParchisGameClient.UseNewMode && userColor.HasValue ? userColor.Value : ParchisGameScene.GetBasicColor(Player);
		foreach (ParchisPawn pawn in pawns)
		{
			pawn.GetComponent<tk2dSprite>().color = color;
		}
	}
}
