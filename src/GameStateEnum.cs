/*
 * Battle phases in declaration order, from Initializing 0 through GameEnded 7.
 */
using UnityEngine;

/// <summary>
/// The game states in the battle
/// </summary>
#pragma warning disable 0419
public enum GameStateEnum {
	Initializing,
    Running,			// while the tiles are moving down // also idle state for board // **** player input and power ups can be activated
	/// <summary>
	/// PrePositioning and TeamPositioning fall between Running and Fighting in value order.
	/// </summary>
	PrePositioning,
	TeamPositioning,
	ApplyPassiveAbilities,
	Fighting,			// **** player input and power ups are disabled // all moving is stopped completely and ready for sweep match
	/// <summary>
	/// PreGameEnd precedes GameEnded, giving a step between fighting and the final state.
	/// </summary>
	PreGameEnd,
	GameEnded
}
#pragma warning restore 0419
