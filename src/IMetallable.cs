/*
 * Declares two MonoBehaviour types whose Start and Update do nothing.
 */
using UnityEngine;



public class ISellable : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
public class IUpgradable : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
