/*
 * Stand-in for the Soomla store (Soomla.Store): a good that is used up (bought any number of
 * times).
 */
namespace Soomla.Store {
	public class SingleUseVG : VirtualGood {
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType) {
		}
	}
}
