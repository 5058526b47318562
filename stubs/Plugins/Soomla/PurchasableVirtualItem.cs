/*
 * Stand-in for the Soomla store (Soomla.Store): an item that is bought, and how.
 */
namespace Soomla.Store {
	public abstract class PurchasableVirtualItem : VirtualItem {
		public PurchaseType PurchaseType;

		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId) {
			PurchaseType = purchaseType;
		}
	}
}
