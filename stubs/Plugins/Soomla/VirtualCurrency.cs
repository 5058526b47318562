/*
 * Stand-in for the Soomla store (Soomla.Store): a currency of the game.
 */
namespace Soomla.Store {
	public class VirtualCurrency : VirtualItem {
		public VirtualCurrency(string name, string description, string itemId)
			: base(name, description, itemId) {
		}
	}
}
