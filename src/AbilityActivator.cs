/*
 * Unity component holding a location type, settable per object in the inspector.
 */
using UnityEngine;

public class AbilityActivator : MonoBehaviour {

	public AbilityActivationLocations locationType;

	void OnTriggerEnter (Collider other) 
	{
	
	}

}
