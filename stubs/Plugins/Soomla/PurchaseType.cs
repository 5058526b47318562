/*
 * Stand-in for the Soomla store (Soomla.Store): how an item is paid for.
 */
namespace Soomla.Store {
	public abstract class PurchaseType {
	}
}
