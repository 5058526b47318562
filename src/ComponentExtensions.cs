/*
 * Returns the component's sibling of type T, adding one to its game object only when none is
 * found.
 */
using UnityEngine;

public static class ComponentExtensions
{
	public static T GetOrAddComponent<T>(this Component component) where T : Component
	{
		T result = component.GetComponent<T>();
		if (result == null)
		{
			result = component.gameObject.AddComponent<T>();
		}
		return result;
	}
}
