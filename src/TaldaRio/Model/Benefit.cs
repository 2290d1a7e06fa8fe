using System.Globalization;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// Something the player gets or owns: a prize (its type and value) or an item from the store (its description and
	/// value), as the server lists it in the user variables.
	/// </summary>
	public class Benefit
	{
		public enum BenefitType
		{
			Coins,
			Credits,
			Item
		}

		public enum BenefitDesc
		{
			None = 0,
			ParchisPawnColor = 1,	// Value: the pawns' colour, "RRGGBB"
		}

		public BenefitType Type;

		public BenefitDesc Description;

		public object Value;

		public Benefit()
		{
		}

		/// <summary>
		/// Built from a store item entry, so the type is always Item. "d" is read as the
		/// description's number and "v" as text.
		/// </summary>
		public Benefit(ISFSObject obj)
		{
			Type = BenefitType.Item;
			Description = (BenefitDesc)obj.GetInt("d");
			Value = obj.GetUtfString("v");
		}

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
			// A null Value gives 0. A text that is not a whole number makes Convert throw.
			get { return System.Convert.ToInt32(Value); }
		}

		public object GetValue()
		{
			return Value;
		}

		public Color GetParchisPawnColor(Color defaultColor)
		{
			int rgb;
			string hex = Value as string;
			// Only exactly six hex digits are accepted. Null, a non-string Value or any other text
			// gives defaultColor.
			if (hex == null || hex.Length != 6 || !int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
				return defaultColor;
			// For example, "FF8000" gives red 255, green 128 (the byte cast keeps the low eight
			// bits) and blue 0. Alpha is always 255.
			return new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
		}
	}
}
