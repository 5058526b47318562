/// <summary>
/// One step of the hard currency price table (hard_currency_exchange): buying up to ranges of the
/// currency named by type costs hc_amount of hard currency hc_type; amounts between two steps are
/// priced on the line between them.
/// </summary>
public class HardCurrencyExchangeVO
{
	public string hc_type;
	public string type;
	public int ranges;
	public int hc_amount;
}
