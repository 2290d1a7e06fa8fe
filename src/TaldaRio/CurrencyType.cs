using System;

namespace TaldaRio
{
    /// <summary>
    /// The game's currencies, numbered as the server's "currencyType".
    /// </summary>
    public enum CurrencyType
    {
        Coins = 0,
        Credits = 1
    }

    public static class CurrencyTypeConv
    {
        // The currency of the server's number, or null for one the game does not know
        public static CurrencyType? FromInt(int value)
        {
            return Enum.IsDefined(typeof(CurrencyType), value) ? (CurrencyType)value : (CurrencyType?)null;
        }
    }
}
