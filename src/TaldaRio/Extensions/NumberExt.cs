using System.Globalization;

namespace TaldaRio
{
	public static class NumberExt
	{
		/// <summary>
		/// The number with the digit grouping of the game's locale (e.g. 12,500).
		/// </summary>
		public static string ToStringLocale(this int value)
		{
			return ((long)value).ToStringLocale();
		}

		public static string ToStringLocale(this long value)
		{
			return value.ToString("N0", CultureInfo.GetCultureInfo(Locales.Instance.LocaleCultureCode.Replace('_', '-')));
		}
	}
}
