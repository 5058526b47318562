/*
 * Element values; None is 0, and RandomElement is fixed at 5, so RandomWithoutNeutral becomes 6.
 */
using UnityEngine;

/// <summary>
/// The 3 different elements
/// </summary>
public enum ElementalTypes {
	None,
	Fire,
	Water,
	Wood,
	RandomElement = 5, //**** Only used when character is using ability for enemies by dying 
    RandomWithoutNeutral //**** Only used when hits with cool down is collected and random buff is given to player

}
