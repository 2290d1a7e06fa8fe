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
}
