/// <summary>
/// The gems an offer adds to one store product (iap_special_offers).
/// </summary>
public class IAPSpecialOfferVO
{
	public string offer_id;
	public string product_id;
	public int gems_value;
}
