/*
 * On Awake, tints this object's Image with the manager's colour for color, and skips this when no
 * manager exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetSpriteColor : MonoBehaviour {
	public SpriteColor color;

	// Use this for initialization
	void Awake () {
		if(SpriteColorManager.instance == null){
			return;
		}
		
		Image image = this.GetComponent<Image>();
		if(image){
			image.color = SpriteColorManager.instance.GetButtonColor(color);
		}
	}
}
