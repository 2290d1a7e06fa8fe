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
	/// Something a prize gives the player: coins or credits with their amount, or a store item.
	/// </summary>
	public class Benefit
	{
		public enum BenefitType
		{
			Coins,
			Credits,
			Item
		}

		public BenefitType Type;

		public object Value;

		public bool IsCoins()
		{
			return Type == BenefitType.Coins;
		}

		public bool IsCredits()
		{
			return Type == BenefitType.Credits;
		}

		public bool IsItem()
		{
			return Type == BenefitType.Item;
		}

		// The amount of coins or credits
		public int IntValue
		{
			get { return System.Convert.ToInt32(Value); }
		}

		public object GetValue()
		{
			return Value;
		}
	}
}
