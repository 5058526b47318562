/*
 * Lets a tap make the whole team jump together, but only once the jump cooldown has run out and no
 * stun is active. Each frame the countdowns go down by the frame time, and an action is allowed
 * only once its countdown is below zero. Each unit pushes itself upward with a physics impulse,
 * plays its jump animation and raises OnHitRock when it touches a rock.
 */
using System.Collections.Generic;
using UnityEngine;

public class MiniGameTeamController : MonoBehaviour {
	
	public float jumpDelay;
	public float attackDelay;
	private float jumpDelayCountdown;
	private float attackDelayCountdown;
	private float stunDuration;
	public List<MiniGameUnit> units = new List<MiniGameUnit>();
	
	public MiniGameTeamController() {
		
	}
	
	void Update() {
		jumpDelayCountdown -= Time.deltaTime;
		attackDelayCountdown -= Time.deltaTime;
		// The countdowns start at zero and keep falling without a floor, so a jump is possible in
		// the first frame.
		stunDuration -= Time.deltaTime;
		if (Input.GetMouseButtonUp(0) && CanJump()) {
			Jump();
		}
	}

	void Jump() {
		jumpDelayCountdown = jumpDelay;
		foreach (MiniGameUnit unit in units) {
			unit.Jump();
		}
	}

	void Attack() {
		attackDelayCountdown = attackDelay;
		foreach (MiniGameUnit unit in units) {
			unit.Attack();
		}
	}

	/// <summary>
	/// This replaces any stun time that is left rather than adding to it.
	/// </summary>
	public void SetStunDuration(float duration) {
		stunDuration = duration;
	}

	bool CanJump() {
		return jumpDelayCountdown < 0 && stunDuration < 0;
	}
	
	bool CanAttack() {
		return attackDelayCountdown < 0;
	}
}

public class MiniGameUnit : MonoBehaviour {
	public delegate void OnHitRockHandler(MiniGameUnit sender);
	public event OnHitRockHandler OnHitRock;
	
	public MiniGameUnitAnimationController unitAnimationController;
	public Rigidbody ridigBody;
	public float jumpHeight;
	
	public void Jump() {
		ridigBody.AddForce(new Vector3(0, jumpHeight, 0), ForceMode.Impulse);
		unitAnimationController.Jump();
	}
	
	public void Attack() {
		unitAnimationController.Attack();
	}

	void OnTriggerEnter(Collider col) {
		// OnHitRock is null when nothing has subscribed, so a rock hit is then ignored.
		if (col.gameObject.tag == "rock" && OnHitRock != null) {
			OnHitRock(this);
		}
	}
}
