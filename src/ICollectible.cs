/*
 * Collectible item that is added to a character and reports whether it has been collected.
 */
using UnityEngine;

public interface ICollectible {
    void AddToCharacter(BaseCharacterUnit character);

    bool IsCollected();

}
