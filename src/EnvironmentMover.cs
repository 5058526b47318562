/*
 * Recycles a fixed set of environment blocks ahead of the team. When blocks are generated it
 * places them end to end along z. A coroutine then checks every checkExpiredInterval seconds for
 * blocks more than one block length behind the team's total distance and moves each one to the
 * front. nextPosition is the shared front edge that both steps advance, and it carries over
 * between generations.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class EnvironmentMover : MonoBehaviour {

	public EnvironmentController environmentController;
	public TeamController teamController;

	Vector3 nextPosition = Vector3.zero;
	Vector3 blockDistance;
	Coroutine moveBlockRoutine;

	float expireDistance;
	public float checkExpiredInterval = 1f;

	void Awake() {
		if (environmentController == null) {
			environmentController = gameObject.GetComponent<EnvironmentController>();
		}

		environmentController.OnBlockGenerated += OnBlockGenerated;
	}

	void OnDestroy() {
		environmentController.OnBlockGenerated -= OnBlockGenerated; 
	}

	void OnBlockGenerated(EnvironmentController sender) {
		blockDistance = new Vector3 (0, 0, environmentController.blockLength);
		expireDistance = blockDistance.z;

		foreach (GameObject block in environmentController.GetBlocks()) {
			// With blockLength 20 and five blocks, the blocks land at z 0, 20, 40, 60 and 80,
			// leaving nextPosition at 100.
			block.transform.localPosition = nextPosition;
			nextPosition = nextPosition + blockDistance;
		}

		StartMoveBlockRoutine();
	}

	void StartMoveBlockRoutine () {
		// Only one routine runs at a time; a later generation reuses the running one.
		if (moveBlockRoutine == null) {
			moveBlockRoutine = StartCoroutine(MoveBlockRoutineBody());
		}
	}

	void StopMoveBlockRoutine () {
		if (moveBlockRoutine != null) {
			StopCoroutine(moveBlockRoutine);
			moveBlockRoutine = null;
		}
	}

	IEnumerator MoveBlockRoutineBody () {
		do {

			// Without a team the routine stops and clears its handle, which also ends the
			// do-while.
			if (teamController == null) {
				StopMoveBlockRoutine();
				break;
			}

			float playerDistance = teamController.PlayerTotalDistance;
			// With the container at the origin, distance 45 gives expireZ 25, so the blocks at 0
			// and 20 move to 100 and 120.
			float expireZ = playerDistance - expireDistance;

			foreach (GameObject block in environmentController.GetBlocks()) {
				MoveBlockIfExpired(block, expireZ);
			}
			yield return new WaitForSeconds(checkExpiredInterval);
		} while (moveBlockRoutine != null);
	}

	void MoveBlockIfExpired (GameObject block, float expireZ) {
		if (block.transform.position.z < expireZ) {
			block.transform.localPosition = nextPosition;
			nextPosition = nextPosition + blockDistance;
		}
	}
}
