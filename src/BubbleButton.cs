/*
 * Shows a shared MessageBubble while the pointer is held on this element and hides it on release.
 * It passes itself, so the bubble can read the header, description and sprite. Until Init supplies
 * a bubble, presses do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BubbleButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	MessageBubble bubble;

	public string header;
	public string description;
	public Sprite imageSprite;

	public void Init (MessageBubble bubble, string header, string description, Sprite imageSprite = null) {
		this.bubble = bubble;
		this.header = header;
		this.description = description;
		this.imageSprite = imageSprite;
	}

	public void OnPointerDown(PointerEventData eventData) {
		OnPointerDown ();
	}

	public void OnPointerUp(PointerEventData eventData) {
		OnPointerUp ();
	}

	public void OnPointerDown () {
		if(bubble != null) {
			bubble.Show (this);
		}
	}

	public void OnPointerUp () {
		if(bubble != null) {
			bubble.Hide ();
		}
	}
}
