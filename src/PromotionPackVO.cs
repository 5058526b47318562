using Soomla.Store;

/// <summary>
/// A promotion package from the CMS (packages): a store product whose name and description come
/// from packages_name and packages_description by id.
/// </summary>
public class PromotionPackVO : IAPVO
{
	public string id;

	public PromotionPackVO()
	{
	}

	public PromotionPackVO(MarketItem item) : base(item)
	{
	}

	public override string Name
	{
		get { return ApiHandleService<PromotionPackService>.Instance.GetName(id); }
	}

	public override string Description
	{
		get { return ApiHandleService<PromotionPackService>.Instance.GetDescription(id); }
	}
}
