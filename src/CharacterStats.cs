using UnityEngine;

/// <summary>
/// Three stat kinds; Defense is 0, Attack 1 and HP 2.
/// </summary>
public enum CharacterStats{
	Defense,
	Attack,
	HP
}
