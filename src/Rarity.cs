/*
 * Two-level rarity marked Obsolete, so every use raises a compiler warning.
 */
using System;

[Obsolete]
public enum Rarity {
	Common = 0,
	Rare = 1,
}
