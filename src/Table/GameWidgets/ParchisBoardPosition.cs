using System;
using TaldaRio;

/// <summary>
/// Decodes a board index from 0 to 103. 0 to 67 form the shared ring, split into four 17-square
/// segments. Each color then owns a block of 9 indices from 68: seven goal squares, then home, then
/// final.
/// </summary>
public class ParchisBoardPosition
{
	public enum Type
	{
		INVALID			= 0,
		FINAL 			= 1,
		GOAL 			= 2,
		HOME 			= 3,
		START 			= 4,	// Common pawn in your start position.
		SAFE 			= 5,	// Common pawn in safe
		LAST_COMMON 	= 6,	// Last common pawn this color
		COMMON 			= 7,	// Common pawn otherwise
	}
	
	public int PositionIndex;
	public PlayerColor PositionColor;
	public Type PositionType;

	private readonly int boardIndex;
	
	/// <summary>
	/// Only boardIndex is copied and decoded again. Changes that NextPosition made to the fields or
	/// IsGoingBack are not carried over.
	/// </summary>
	public ParchisBoardPosition(ParchisBoardPosition copy)
	{
		boardIndex = copy.boardIndex;
		Init();
	}

	public ParchisBoardPosition(int psIndex)
	{
		boardIndex = psIndex;
		Init();
	}

	private void Init()
	{
		// Any index outside 0..103 gives an INVALID position with index -1.
		if (boardIndex < 0 || boardIndex > 103)
		{
			PositionIndex = -1;
			PositionType = Type.INVALID;
			PositionColor = PlayerColor.NEUTRAL;
		}
		else
		if (IsFinal(boardIndex))
		{
			PositionIndex = 0;
			PositionType = Type.FINAL;
			// Finals sit at 76 + 9 * color, so 94 decodes to color 2.
			PositionColor = (PlayerColor)((boardIndex - 76) / 9);
		}
		else
		if (IsInGoal(boardIndex))
		{
			// Goal squares decode to 0..6 within their color block. For example, 79 gives index 2
			// of color 1.
			PositionIndex = (boardIndex - 68) % 9;
			PositionType = Type.GOAL;
			PositionColor = (PlayerColor)((boardIndex - 68) / 9);
		}
		else
		if (IsHome(boardIndex))
		{
			PositionIndex = 0;
			PositionType = Type.HOME;
			PositionColor = (PlayerColor)((boardIndex - 75) / 9);
		}
		else if (boardIndex < 68)
		{
			PositionIndex = boardIndex;

			// NextPosition repeats this ring rule. Both must match, or a walked position will
			// never compare equal to a decoded one.
			switch (PositionIndex % 17)
			{
			case 4:						// 4th position is the start position
				PositionType = Type.START;
				PositionColor = (PlayerColor)(PositionIndex / 17);
				break;
			case 11:					// 11th position is the safe position
				PositionType = Type.SAFE;
				PositionColor = PlayerColor.NEUTRAL;
				break;
			case 16:					// 16th position is the last common position of a color
				PositionType = Type.LAST_COMMON;
				// Each segment's last square belongs to the next color. 16 gives color 1, and 67
				// gives (68 / 17) % 4 = color 0.
				PositionColor = (PlayerColor)((PositionIndex + 1) / 17 % 4);
				break;
			default:
				PositionType = Type.COMMON;
				PositionColor = PlayerColor.NEUTRAL;
				break;
			}
		}
		else
		{
			PositionIndex = boardIndex;
			PositionType = Type.COMMON;
			PositionColor = PlayerColor.NEUTRAL;
		}
	}

	public static bool operator==(ParchisBoardPosition x, ParchisBoardPosition y)
	{
		// Two nulls are equal; a null and a non-null are not.
		if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) return ReferenceEquals(x, y);
		// IsGoingBack is not compared, so Equals and GetHashCode agree on the same three fields.
		return x.PositionIndex == y.PositionIndex && x.PositionType == y.PositionType && x.PositionColor == y.PositionColor;
	}

	public static bool operator!=(ParchisBoardPosition x, ParchisBoardPosition y)
	{
		return !(x == y);
	}

	public override bool Equals(object obj)
	{
		if (ReferenceEquals(null, obj)) return false;
		if (ReferenceEquals(this, obj)) return true;
		if (GetType() != obj.GetType()) return false;

		ParchisBoardPosition casted = (ParchisBoardPosition)obj;
		return (PositionIndex == casted.PositionIndex && PositionType == casted.PositionType && PositionColor == casted.PositionColor);
	}

	public override int GetHashCode()
	{
		return (PositionIndex * 31 + (int)PositionType) * 31 + (int)PositionColor;
	}

	/// <summary>
	/// Returns a positive step count from x forward to y, a negative count if y reaches x, or 9999
	/// if neither does. Each walk ends at its target or at FINAL. A pawn leaves the ring only at
	/// the LAST_COMMON square of pawnColor.
	/// </summary>
	public static int Distance (ParchisBoardPosition x, ParchisBoardPosition y, PlayerColor pawnColor)
	{
		// Count the steps from x to y

		int i = 0;
		ParchisBoardPosition evalPosition = new ParchisBoardPosition(x);
		while (evalPosition != y && evalPosition.PositionType != ParchisBoardPosition.Type.FINAL)
		{
			i++;
			evalPosition.NextPosition(pawnColor);
		}
		if (evalPosition == y)
		{
			// Found valid solution
			return i;
		}

		//---------------
		// If couldn't find forward steps to the pawn (going from Final to inside goal counts as backwards), let's try the backwards distance

		i = 0;
		// Walks forward from y instead, so the count is negated to express x lying ahead of y.
		evalPosition = new ParchisBoardPosition(y);
		while (evalPosition != x && evalPosition.PositionType != ParchisBoardPosition.Type.FINAL)
		{
			i--;
			evalPosition.NextPosition(pawnColor);
		}
		if (evalPosition == x)
		{
			// Found valid solution
			return i;
		}

		// No positive or negative distance! This pawn is useless!
		return 9999;
	}


	/// <summary>
	/// NextPosition sets this when it leaves FINAL, and this class never clears it. After that,
	/// goal steps count down.
	/// </summary>
	public bool IsGoingBack { get; protected set; }

	/// <summary>
	/// This will move to the position NEXT to the current position
	/// If it's in the final position it will go back into the goal
	/// If it reaches a transition (like last common) it will set the correct position
	/// </summary>
	public void NextPosition(PlayerColor pawnColor)
	{
		if (PositionType == ParchisBoardPosition.Type.LAST_COMMON && PositionColor == pawnColor)
		{
			// Color is left as is because it already equals pawnColor.
			PositionType = ParchisBoardPosition.Type.GOAL;
			PositionIndex = 0;
		}
		else
		if (PositionType == ParchisBoardPosition.Type.HOME)
		{
			PositionType = ParchisBoardPosition.Type.START;
			// The start square is 4 + 17 * color, so color 2 starts at 38.
			PositionIndex = 4 + (int)pawnColor * 17;
		}
		else
		if (PositionType == ParchisBoardPosition.Type.GOAL)
		{
			if (IsGoingBack)
			{
				PositionIndex--;
			}
			else
			{
				PositionIndex++;
			}

			// Seven goal squares, 0..6, lead to FINAL.
			if (PositionIndex >= 7)
			{
				PositionType = ParchisBoardPosition.Type.FINAL;
				PositionIndex = 0;
			}
		}
		else
		if (PositionType == ParchisBoardPosition.Type.FINAL)
		{
			IsGoingBack = true;
			PositionType = ParchisBoardPosition.Type.GOAL;
			// Moving past FINAL bounces back onto the last goal square.
			PositionIndex = 6;
		}
		else
		{
			// The ring wraps, so 67 moves to 0, which is COMMON.
			PositionIndex = (PositionIndex + 1) % 68;

			switch (PositionIndex % 17)
			{
			case 4:
				PositionType = ParchisBoardPosition.Type.START;
				PositionColor = (PlayerColor) (PositionIndex / 17);
				break;
			case 11:
				PositionType = ParchisBoardPosition.Type.SAFE;
				PositionColor = PlayerColor.NEUTRAL;
				break;
			case 16:
				PositionType = ParchisBoardPosition.Type.LAST_COMMON;
				PositionColor = (PlayerColor) ((PositionIndex + 1) / 17 % 4);
				break;
			default:
				PositionType = ParchisBoardPosition.Type.COMMON;
				PositionColor = PlayerColor.NEUTRAL;
				break;
			}
		}
	}

	private static bool IsHome(int pos)
	{
		return (pos == 75) || (pos == 84) || (pos == 93) || (pos == 102);
	}

	private static bool IsInGoal(int pos)
	{
		return IsFinal (pos) || (pos >= 68 && pos <= 74) || (pos >= 77 && pos <= 83) || (pos >= 86 && pos <= 92) || (pos >= 95 && pos <= 101);
	}

	private static bool IsFinal(int pos)
	{
		return (pos == 76) || (pos == 85) || (pos == 94) || (pos == 103);
	}

	public bool IsValid() { return PositionType != ParchisBoardPosition.Type.INVALID;}
}
