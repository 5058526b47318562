/*
 * After an initial delay, places a pooled rock at a random spot and yaw ahead of the team on each
 * interval, parenting it under the environment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RockGenerator : MonoBehaviour {
	public GameObject environment;
	public PoolEntry rockPrefab;
	public float firstSpawnInterval;
	public float spawnInterval;
	public bool shouldSpawn;
	public MixPool pool;

	private float minX = -1.5f;
	private float maxX = 1.5f;
	private float minZ = 25;
	private float maxZ = 35;
	
	void Start () {
		StartCoroutine(SpawnRockRoutine());
	}
	
	IEnumerator SpawnRockRoutine() {
		yield return new WaitForSeconds(firstSpawnInterval);
		StartCoroutine(SpawnRock());
	}

	IEnumerator SpawnRock() {
		// shouldSpawn is checked only before each rock, so clearing it ends the routine after the
		// current wait, and setting it again does not restart it.
		while (shouldSpawn) {
			//Random position
			float randomX = UnityEngine.Random.Range(minX, maxX);
			// The float Range includes both ends, so rocks land between -1.5 and 1.5 across and
			// between 25 and 35 ahead.
			float randomZ = UnityEngine.Random.Range(minZ, maxZ);
			
			//Random rotation
			float randomRotation = UnityEngine.Random.Range(0f, 360f);
			
			PoolEntry rock = pool.GetPoolEntry<PoolEntry>(rockPrefab);

			rock.transform.parent = environment.transform;
			// Position is set in world space after parenting, so the parent's offset does not
			// shift the spot.
			rock.transform.position = new Vector3(randomX, 0, randomZ);
			rock.transform.eulerAngles = new Vector3(0, randomRotation, 0);

			yield return new WaitForSeconds(spawnInterval);
		}
	}
}
