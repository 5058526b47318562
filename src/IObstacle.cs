/*
 * Obstacle that takes an action on a given player character.
 */
using UnityEngine;

public interface IObstacle {
	void TakeActionOnCharacter (PlayerCharacterUnit character);
}
