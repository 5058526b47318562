/*
 * Builds Soomla store assets from IAP lists. Each currency-pack entry becomes a
 * VirtualCurrencyPack that grants gems_value of the single hard currency, and each goods entry
 * becomes a single-use good; both are bought on the market with product_id and dollar_value. The
 * getters hand these arrays to Soomla, categories are empty and the version is fixed at 0.
 */
using Soomla.Store;
using System.Collections.Generic;

public class IAPProduct : IStoreAssets
{
    private List <VirtualCurrencyPack> currencyPackList = new List <VirtualCurrencyPack>();
    private List <SingleUseVG> goodsList = new List<SingleUseVG>();

    /// <summary>
    /// Packs reference their currency by this id, so it must equal the item id given to
    /// hardCurrency below.
    /// </summary>
    public const string hardCurrencyID = "hard_currency";

    public VirtualCurrency hardCurrency = new VirtualCurrency(
        "Hard Currency",                               // name
        "Hard Currency that can be bought with real money",                         // description
        "hard_currency"                                     // item id
        );

	public IAPProduct(List<IAPVO> currencyPack, List<IAPVO> goods)
    {
		foreach (IAPVO cpObject in currencyPack)
		{
			VirtualCurrencyPack vcPack = new VirtualCurrencyPack(
					cpObject.Name,                                     // name
					cpObject.Description,                                     // description
					cpObject.product_id,     // item id
					cpObject.gems_value,                                                       // number of currencies in the pack
					hardCurrencyID,                                     // the currency associated with this pack
					new PurchaseWithMarket(cpObject.product_id, cpObject.dollar_value)  // purchase type
				);
			
			currencyPackList.Add(vcPack);
		}
		
		foreach (IAPVO goodObject in goods)
		{
			SingleUseVG good = new SingleUseVG(
				goodObject.Name,                                     // name
				goodObject.Description,                     // description
				goodObject.product_id,     // item id
				new PurchaseWithMarket(goodObject.product_id, goodObject.dollar_value)// dollar
			);
			
			goodsList.Add(good);
        }
    }

    public int GetVersion()
    {
        return 0;
    }

    public VirtualCurrency[] GetCurrencies()
    {
        return new VirtualCurrency[] {hardCurrency};
    }

    public VirtualGood[] GetGoods()
    {
        return goodsList.ToArray();
    }

    public VirtualCurrencyPack[] GetCurrencyPacks()
    {
        return currencyPackList.ToArray();
    }

    public VirtualCategory[] GetCategories()
    {
        return new VirtualCategory[]{};
    }
}
