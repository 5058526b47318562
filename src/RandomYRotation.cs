/*
 * Turns the object by a random angle between 0 and 360 degrees about its up axis at Start.
 */
using UnityEngine;

public class RandomYRotation : MonoBehaviour
{
	void Start()
	{
		float randomYRotation = Util.GetRandomRange(0f, 360f);
		transform.Rotate (Vector3.up, randomYRotation);
	}
}
