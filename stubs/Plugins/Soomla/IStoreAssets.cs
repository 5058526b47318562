/*
 * Stand-in for the Soomla store (Soomla.Store): the store assets the game hands to
 * SoomlaStore.Initialize.
 */
namespace Soomla.Store {
	public interface IStoreAssets {
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}
}
