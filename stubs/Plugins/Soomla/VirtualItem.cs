/*
 * Stand-in for the Soomla store (Soomla.Store): what every store item has.
 */
namespace Soomla.Store {
	public abstract class VirtualItem {
		public string Name;
		public string Description;
		public string ItemId;

		protected VirtualItem(string name, string description, string itemId) {
			Name = name;
			Description = description;
			ItemId = itemId;
		}
	}
}
