/*
 * Stand-in for the Soomla store (Soomla.Store): a good of the game.
 */
namespace Soomla.Store {
	public abstract class VirtualGood : PurchasableVirtualItem {
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType) {
		}
	}
}
