/*
 * Tile colors, and a combo-change callback that receives the sender and the new and old counts.
 */
using UnityEngine;

public enum Colors {
	Red,
	Blue,
	Yellow,
	Purple,
	Green
};

public delegate void ComboChangedHandler(IComboChanged sender, int newComboCount, int oldComboCount);
