using UnityEngine;

/// <summary>
/// Magic ball controller.
/// This class role is for controlling the visual of magic ball
/// </summary>
public class MagicBallController : MonoBehaviour {
	public AudioClip throwSound;
	bool rotate = false;
	public MagicBallData magicBallData;
	/// <summary>
	/// Init the specified magicBallData.
	/// </summary>
	/// <param name="magicBallData">Magic ball data.</param>
	public void Init(MagicBallData magicBallData){
		this.magicBallData = magicBallData;
		// The offset is taken in world space from the unit, then parenting keeps that world
		// position.
		transform.position = magicBallData.UnitTransform.position + magicBallData.offset;
		transform.SetParent (magicBallData.UnitTransform, true);
		rotate = true;
	}
	/// <summary>
	/// Disables the rotate.
	/// </summary>
	public void DisableRotate(){
		rotate = false;
	}
	/// <summary>
	/// Plays the throw sound.
	/// </summary>
	public void PlayThrowSound()
	{
		Singleton<SoundManager>.Instance.PlayFx(throwSound, 1f, 1f);
	}

	void Update(){
		if (rotate) {
			transform.LookAt (magicBallData.orbitObject);
			//Calculate the direction and put it on correct distance
			transform.position = ((transform.position - magicBallData.orbitObject.position).normalized * magicBallData.distanceToOrbit) + magicBallData.orbitObject.position;
			//Rotate around the orbit object
			transform.RotateAround (magicBallData.orbitObject.position, magicBallData.orbit, Time.deltaTime * magicBallData.speed);
			//ADjust Y
			transform.position = new Vector3 (transform.position.x, magicBallData.orbitObject.transform.position.y, transform.position.z);
		}
	}
}
