/*
 * Scrolls one material's texture offset at a fixed rate per second. The offset keeps growing while
 * the renderer is disabled and is only written while it is enabled.
 */
using UnityEngine;

public class ScrollingUVs : MonoBehaviour
{
	public int materialIndex = 0;
    public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
    public string textureName = "_MainTex";
	public Renderer renderer;

    Vector2 uvOffset = Vector2.zero;
	
	void LateUpdate() 
    { 
		uvOffset += (uvAnimationRate * Time.deltaTime);
		if (renderer.enabled)
		{
			renderer.materials[materialIndex].SetTextureOffset( textureName, uvOffset );
		}
    }
}
