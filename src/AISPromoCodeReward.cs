/// <summary>
/// What a promo code gave (APIClaimPromoCode "reward"): an amount of the currency named by item.
/// </summary>
public class AISPromoCodeReward
{
	public string item;
	public int amount;
}
