/*
 * Holds a reference to a player character unit; GetOwner returns null.
 */
using UnityEngine;

public class CharacterSoul : MonoBehaviour
{
	public PlayerCharacterUnit playerUnit;
	
	NetworkPlayer GetOwner()
	{
		return null;
	}
	
    void CharacterMoved()
    {
	
    }

    void MoveCharacter()
    {
	    
    }
}
