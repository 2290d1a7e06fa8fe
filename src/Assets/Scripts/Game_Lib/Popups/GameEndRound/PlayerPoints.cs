/// <summary>
/// A player's row in the end-of-game and end-of-round tables: the player, the points of each round and the total.
/// </summary>
public class PlayerPoints
{
	public long TalsavikId { get; private set; }
	public string Nickname { get; private set; }
	public int[] RoundPoints { get; private set; }
	public int FinalPoints { get; set; }

	public PlayerPoints(long talsavikId, string nickname, int[] roundPoints, int finalPoints)
	{
		TalsavikId = talsavikId;
		Nickname = nickname;
		RoundPoints = roundPoints;
		FinalPoints = finalPoints;
	}

	// By the points, fewest first (ReverseCompareTo: most first)
	public int CompareTo(PlayerPoints other)
	{
		return FinalPoints.CompareTo(other.FinalPoints);
	}

	public int ReverseCompareTo(PlayerPoints other)
	{
		return other.CompareTo(this);
	}

	public int ReverseCompareTo(PlayerPoints partner, PlayerPoints otherFirst, PlayerPoints otherSecond)
	{
		return otherFirst.CompareTo(otherSecond, this, partner);
	}

	// This player's pair (with partner) against another pair, by their points together
	public int CompareTo(PlayerPoints partner, PlayerPoints otherFirst, PlayerPoints otherSecond)
	{
		return (FinalPoints + partner.FinalPoints).CompareTo(otherFirst.FinalPoints + otherSecond.FinalPoints);
	}
}
