using System.Linq;
using UnityEngine;
using Xunit;
using Type = ParchisBoardPosition.Type;

public class ParchisTableTests
{
	static ParchisBoardPosition Walk(ParchisBoardPosition position, PlayerColor color, int steps)
	{
		for (int i = 0; i < steps; i++)
			position.NextPosition(color);
		return position;
	}

	static void AssertAt(ParchisBoardPosition position, Type type, int index, PlayerColor color)
	{
		Assert.Equal((type, index, color), (position.PositionType, position.PositionIndex, position.PositionColor));
	}

	// The fields of a step in DECOMPRESS_BYTES order; pawns (colour * 4 + pawn) start at home, 127 is off the board
	internal static int[] Step(int step, int turn, ParchisGameStep.State state, int dice1 = 0, int dice2 = 0,
		int movable = 0, int enabled = 3, bool needsRoll = false, ParchisGameStep.Message message = ParchisGameStep.Message.NONE,
		int movedPawn = 0, int usedDice = 0, int movedTo = 0, bool bonus = false)
	{
		int[] fields = { step, turn, turn, (int)state, (int)message, needsRoll ? 1 : 0, bonus ? 1 : 0, dice1, dice2, enabled,
			movable, movedPawn, usedDice, movedTo };
		return fields.Concat(Enumerable.Range(0, 16).Select(i => 75 + 9 * (i / 4))).ToArray();
	}

	[Fact]
	public void BoardPositionsOfEachColourFollowTheBoardFromHomeToFinal()
	{
		for (int c = 0; c < 4; c++)
		{
			PlayerColor color = (PlayerColor)c;
			ParchisBoardPosition home = new ParchisBoardPosition(75 + 9 * c);
			AssertAt(home, Type.HOME, 0, color);
			AssertAt(Walk(home, color, 1), Type.START, 4 + 17 * c, color);
			Assert.Equal(new ParchisBoardPosition(4 + 17 * c), home);
			AssertAt(new ParchisBoardPosition(11 + 17 * c), Type.SAFE, 11 + 17 * c, PlayerColor.NEUTRAL);
			AssertAt(new ParchisBoardPosition(12 + 17 * c), Type.COMMON, 12 + 17 * c, PlayerColor.NEUTRAL);
			int lastCommon = (67 + 17 * c) % 68;
			AssertAt(new ParchisBoardPosition(lastCommon), Type.LAST_COMMON, lastCommon, color);
			AssertAt(Walk(new ParchisBoardPosition(lastCommon), color, 1), Type.GOAL, 0, color);
			AssertAt(new ParchisBoardPosition(70 + 9 * c), Type.GOAL, 2, color);
			AssertAt(new ParchisBoardPosition(76 + 9 * c), Type.FINAL, 0, color);
			AssertAt(Walk(new ParchisBoardPosition(74 + 9 * c), color, 1), Type.FINAL, 0, color);
		}
		// Another colour's last common cell is passed by; the ring wraps at 68
		AssertAt(Walk(new ParchisBoardPosition(16), PlayerColor.YELLOW, 1), Type.COMMON, 17, PlayerColor.NEUTRAL);
		AssertAt(Walk(new ParchisBoardPosition(67), PlayerColor.BLUE, 1), Type.COMMON, 0, PlayerColor.NEUTRAL);
		Assert.False(new ParchisBoardPosition(-1).IsValid());
		Assert.False(new ParchisBoardPosition(104).IsValid());

		// The bounce: past the final cell the pawn goes back down its goal lane
		ParchisBoardPosition bounce = Walk(new ParchisBoardPosition(68 + 5), PlayerColor.YELLOW, 4);
		AssertAt(bounce, Type.GOAL, 5, PlayerColor.YELLOW);
		Assert.True(bounce.IsGoingBack);

		// Distance: forward, backwards, and none into another colour's goal lane
		PlayerColor yellow = PlayerColor.YELLOW;
		Assert.Equal(66, ParchisBoardPosition.Distance(new ParchisBoardPosition(4), new ParchisBoardPosition(70), yellow));
		Assert.Equal(-5, ParchisBoardPosition.Distance(new ParchisBoardPosition(10), new ParchisBoardPosition(5), yellow));
		Assert.Equal(9999, ParchisBoardPosition.Distance(new ParchisBoardPosition(4), new ParchisBoardPosition(77), yellow));
	}

	[Fact]
	public void StepAnswersTurnDiceAndMovesAndWhereADieTakesAPawn()
	{
		// Blue's turn with 5 and 3; pawn 0 at home, pawn 1 on cell 30, pawn 2 in the goal lane's cell 5
		int[] fields = Step(9, 1, ParchisGameStep.State.MOVE, 5, 3, movable: 0b0010_0011, enabled: 0b10);
		fields[14 + 5] = 30;
		fields[14 + 6] = 77 + 5;
		ParchisGameStep.SetClientPlayerColor(1);
		ParchisGameStep step = new ParchisGameStep(fields.Select(f => (byte)f).ToArray(), 1500);

		Assert.Equal((9, 1, ParchisGameStep.State.MOVE, 1500L), (step.GetStep(), step.GetTurnPlayerIndex(), step.GetState(), step.EllapsedTime));
		Assert.True(step.IsMyTurn());
		Assert.Equal((PlayerColor.BLUE, 5, 3), (step.GetTurnPlayerMoveIndex(), step.GetDice(0), step.GetDice(1)));
		Assert.Equal((false, true), (step.IsDiceEnabled(0), step.IsDiceEnabled(1)));
		Assert.Equal((2, 1), (step.HowManyPawnCanMove(0), step.HowManyPawnCanMove(1)));
		Assert.True(step.PawnCanMove(1, 1) && !step.PawnCanMove(1, 0) && step.AnyPawnCanMove());

		AssertAt(step.GetPawnPosition(PlayerColor.BLUE, 0), Type.HOME, 0, PlayerColor.BLUE);
		AssertAt(step.GetAvailablePosition(0, 0), Type.START, 21, PlayerColor.BLUE);
		AssertAt(step.GetAvailablePosition(0, 1), Type.COMMON, 35, PlayerColor.NEUTRAL);
		AssertAt(step.GetAvailablePosition(1, 1), Type.LAST_COMMON, 33, PlayerColor.RED);
		Assert.False(step.GetAvailablePosition(1, 2).IsValid());

		ParchisGameStep.SetClientPlayerColor(0);
		Assert.False(step.IsMyTurn());
	}
}
