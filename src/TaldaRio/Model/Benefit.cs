using System.Globalization;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// Something the player owns from the store (its kind and its value), as the server lists it in the user variables.
	/// </summary>
	public class Benefit
	{
		public enum BenefitDesc
		{
			None = 0,
			ParchisPawnColor = 1,	// Value: the pawns' colour, "RRGGBB"
		}

		public BenefitDesc Description { get; private set; }
		public string Value { get; private set; }

		public Benefit(ISFSObject obj)
		{
			Description = (BenefitDesc)obj.GetInt("d");
			Value = obj.GetUtfString("v");
		}

		public Color GetParchisPawnColor(Color defaultColor)
		{
			int rgb;
			if (Value == null || Value.Length != 6 || !int.TryParse(Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
				return defaultColor;
			return new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
		}
	}
}
