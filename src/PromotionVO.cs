/// <summary>
/// A mobile operator's promotion the backend granted (APIClaimPromotion "promotions"): the
/// currency named by item, by the amount in itemdata. Kept on the device until shown.
/// </summary>
public class PromotionVO
{
	public string promo_id;
	public string item;
	public string itemdata;

	public int ItemDataInt
	{
		get
		{
			int amount;
			return int.TryParse(itemdata, out amount) ? amount : 0;
		}
	}
}
