namespace TaldaRio
{
	/// <summary>
	/// An achievement of the player: its image, title, points and what it gives.
	/// </summary>
	public class Achievement
	{
		public string ImageUrl;

		public string Title;

		public int Points;

		public Benefit[] benefits;
	}

	/// <summary>
	/// Something a prize gives the player: coins, with their amount.
	/// </summary>
	public class Benefit
	{
		public enum BenefitType
		{
			Coins
		}

		public BenefitType Type;

		public object Value;

		public bool IsCoins()
		{
			return Type == BenefitType.Coins;
		}

		public object GetValue()
		{
			return Value;
		}
	}
}
