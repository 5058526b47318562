using UnityEngine;

public class AlwaysFaceCamera : MonoBehaviour
{
	public GameObject rotatingObject;

	/// <summary>
	/// Forces the camera to use this camera instead of Camera.main
	/// </summary>
	public Camera forceCamera;
	public bool flipY;

	private void Awake()
	{
		// Just to make sure that this
		// always rotate to face camera
		if(rotatingObject == null)
		{
			rotatingObject = gameObject;
		}
	}

	// Update is called once per frame
	void LateUpdate ()
	{
		// Camera.main is looked up every frame so a camera change is picked up.
		Camera camera = Camera.main;
		if(forceCamera != null)
		{
			camera = forceCamera;
		}

		if(camera == null)
		{
			// No camera to look at >_<!!!
			return;
		}

		Vector3 direction = camera.transform.position;

		Vector3 up = Vector3.up;

		// Copies the camera's orientation instead of pointing at its position, so all billboards
		// stay parallel to the screen.
		rotatingObject.transform.LookAt(rotatingObject.transform.position + camera.transform.rotation * Vector3.forward, camera.transform.rotation * up);
	}
}
