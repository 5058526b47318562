using System.Collections.Generic;
using System.Linq;

public static class CollectionExtensions
{
	public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
	{
		return collection == null || !collection.Any();
	}

	/// <summary>
	/// Removes each of the given items from the list.
	/// </summary>
	public static void RemoveRange<T>(this List<T> list, IEnumerable<T> items)
	{
		foreach (T item in items.ToList())
		{
			list.Remove(item);
		}
	}
}
