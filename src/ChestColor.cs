using UnityEngine;

/// <summary>
/// Chest tiers with explicit values; None is 0, the default for unset fields.
/// </summary>
public enum ChestColor
{
	None	= 0,
	Gold 	= 1,
	Silver 	= 2, 
	Bronze 	= 3
};
