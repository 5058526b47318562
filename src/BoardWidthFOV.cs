/*
 * Camera field of view, position and rotation for one board width.
 */
using UnityEngine;

[System.Serializable]
public struct BoardWidthFOV {
	public int width;
	public float FOV;
	public Vector3 position, rotation;
}
