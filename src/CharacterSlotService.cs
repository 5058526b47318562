/*
 * Declares a singleton service for character slots that has no members of its own.
 */
using UnityEngine;

public class CharacterSlotService : Singleton<CharacterSlotService> {
}
