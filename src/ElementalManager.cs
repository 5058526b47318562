/*
 * Maps an element type to a display color and a localized name. Fire, Water and Wood get red, blue
 * and green from the shared reference holder.
 */
using UnityEngine;

public class ElementalManager
{
	public static Color GetElementColor(ElementalTypes elementType)
	{
		// White is kept for any element not matched below.
		Color result = Color.white;
		if (elementType == ElementalTypes.Fire)
		{
			result = ReferenceHolder.instance.GetColor(Colors.Red);
		}
		else if (elementType == ElementalTypes.Water)
		{
			result = ReferenceHolder.instance.GetColor(Colors.Blue);
		}
		else if (elementType == ElementalTypes.Wood)
		{
			result = ReferenceHolder.instance.GetColor(Colors.Green);
		}
		return result;
	}

	public static string GetElementName(ElementalTypes elementType)
	{
		// The enum text is used both as the lookup key and as the fallback, so Fire shows "Fire"
		// when no word is found.
		return Util.GetWord(elementType.ToString(), elementType.ToString());
	}
}
