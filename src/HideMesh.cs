using UnityEngine;

/// <summary>
/// Hides every renderer under the object while leaving the object alive, so trails and particles
/// can finish.
/// </summary>
public class HideMesh : MonoBehaviour
{
	public void HideMeshes()
	{
		foreach (MeshRenderer mesh in GetComponentsInChildren<MeshRenderer>())
		{
			mesh.enabled = false;
		}
	}
}
