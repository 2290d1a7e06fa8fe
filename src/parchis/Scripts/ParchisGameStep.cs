using System;

/// <summary>
/// One step of a Parchis game as the server sends it ("p.s" / the player status' "ls"): one byte per field, unpacked
/// from the bit widths of DECOMPRESS_BYTES. The positions the dice take the pawns to follow ParchisBoardPosition's rules.
/// </summary>
public class ParchisGameStep
{
	public enum State
	{
		MOVE = 0,	// The turn's player rolls (if needed) and chooses a move
		MOVED,		// A pawn has moved
		BLOCK,		// The turn's player has no move
		FINISH,
		NEW,
	}

	public enum Message
	{
		NONE = 0,
		OUT_HOME,
		BREAK_WALL,
		SUICIDE,
		KILL,
		USELESS_KILL,
		GOAL,
		USELESS_GOAL,
	}

	// Fields of a step, in order
	private const int STEP = 0, TURN = 1, MOVE_COLOR = 2, STATE = 3, MESSAGE = 4, NEEDS_ROLL = 5, BONUS = 6,
		DICE = 7, DICE_ENABLED = 9, MOVABLE = 10, MOVED_PAWN = 11, USED_DICE = 12, MOVED_POSITION = 13, PAWNS = 14;

	// Bit width of each field: step, turn, colour moved, state, message, needs roll, bonus, two dice (a bonus move
	// counts up to 20), dice enabled (a bit per die), movable pawns (a bit per die and pawn: die * 4 + pawn),
	// moved pawn, used die, the moved pawn's new position and the 16 pawns' positions (colour * 4 + pawn; board
	// index 0-103, anything else is off the board).
	public static readonly int[] DECOMPRESS_BYTES = {8, 2, 2, 3, 3, 1, 1, 5, 5, 2, 8, 2, 1, 7,
		7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7};

	private static int clientPlayerColor;

	private readonly byte[] data;

	public long EllapsedTime { get; private set; }

	public ParchisGameStep(byte[] data, long elapsed)
	{
		this.data = data;
		EllapsedTime = elapsed;
	}

	public static void SetClientPlayerColor(int color)
	{
		clientPlayerColor = color;
	}

	public int GetTurnPlayerIndex() { return data[TURN]; }

	public byte GetStep() { return data[STEP]; }

	public State GetState() { return (State)data[STATE]; }

	public Message GetMessage() { return (Message)data[MESSAGE]; }

	public bool IsMyTurn() { return data[TURN] == clientPlayerColor; }

	public bool NeedsRoll() { return data[NEEDS_ROLL] != 0; }

	public bool IsBonus() { return data[BONUS] != 0; }

	public bool IsKillStep() { return GetMessage() == Message.KILL || GetMessage() == Message.USELESS_KILL; }

	public int GetDice(int dice) { return data[DICE + dice]; }

	public bool IsDiceEnabled(int dice) { return (data[DICE_ENABLED] >> dice & 1) != 0; }

	public bool PawnCanMove(int dice, int pawn)
	{
		return dice >= 0 && dice < 2 && pawn >= 0 && pawn < 4 && (data[MOVABLE] >> (dice * 4 + pawn) & 1) != 0;
	}

	public int HowManyPawnCanMove(int dice)
	{
		int count = 0;
		for (int pawn = 0; pawn < 4; pawn++)
			if (PawnCanMove(dice, pawn)) count++;
		return count;
	}

	public bool AnyPawnCanMove() { return data[MOVABLE] != 0; }

	// The colour of the pawns the turn's player moves (a partner's colour once the player's own pawns are home)
	public PlayerColor GetTurnPlayerMoveIndex() { return (PlayerColor)data[MOVE_COLOR]; }

	public int GetMovedPawnIndex() { return data[MOVED_PAWN]; }

	public int GetUsedDiceIndex() { return data[USED_DICE]; }

	public ParchisBoardPosition GetMovedPawnPosition() { return new ParchisBoardPosition(data[MOVED_POSITION]); }

	// Where the pawn stands before this step's move
	public ParchisBoardPosition GetPawnPosition(PlayerColor color, int pawn)
	{
		return new ParchisBoardPosition(data[PAWNS + (int)color * 4 + pawn]);
	}

	// The cell the die takes the pawn of the colour moved to; an invalid position when that pawn can't move with it
	public ParchisBoardPosition GetAvailablePosition(int dice, int pawn)
	{
		if (!PawnCanMove(dice, pawn))
			return new ParchisBoardPosition(-1);

		PlayerColor color = GetTurnPlayerMoveIndex();
		ParchisBoardPosition position = GetPawnPosition(color, pawn);
		int steps = position.PositionType == ParchisBoardPosition.Type.HOME ? 1 : GetDice(dice);	// Out of home to the start
		for (int i = 0; i < steps; i++)
			position.NextPosition(color);
		return position;
	}
}
