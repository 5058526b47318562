/// <summary>
/// A pack of one currency bought with another (currency_product); title is a word key.
/// </summary>
public class CurrencyExchangeProductVO
{
	public string id;
	public string title;
	public string src;
	public int target_currency_amount;
	public string target_currency_type;
	public string target_currency_icon;
	public string source_currency_type;
	public string source_currency_icon;
}
