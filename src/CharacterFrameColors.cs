/*
 * One frame entry for each element, plus one named add.
 */
using UnityEngine;

/// <summary>
/// The colors of the frame of the character face icon
/// </summary>
public enum CharacterFrameColors {
	character_frame_fire,
	character_frame_water,
	character_frame_wood,
	character_frame_add
}
