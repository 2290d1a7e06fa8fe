// The four pawn colours in seat order (a player's colour is the player's position at the table); NEUTRAL is a cell of no colour.
public enum PlayerColor
{
	YELLOW = 0,
	BLUE = 1,
	RED = 2,
	GREEN = 3,
	NEUTRAL = 4,
}
