/*
 * Stand-in for the Soomla store (Soomla.Store): a category of goods (the game gives none).
 */
namespace Soomla.Store {
	public class VirtualCategory {
	}
}
