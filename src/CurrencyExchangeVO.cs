/// <summary>
/// A currency exchange the player made (ExchangeCurrencyService keeps them).
/// </summary>
public class CurrencyExchangeVO
{
}
