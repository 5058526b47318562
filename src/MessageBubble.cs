/*
 * Moves a bubble to a BubbleButton's position and copies its header, description and sprite into
 * any assigned UI fields before showing it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageBubble : MonoBehaviour
{
	public Image image;
	public Text header;
	public Text description;
	private bool showRequested;
	private void Awake()
	{
		// Awake first runs when the object becomes active. If Show caused that activation, the
		// bubble stays visible instead of hiding itself.
		if (!showRequested)
		{
			Hide();
		}
	}
	public void Show(BubbleButton button)
	{
		transform.position = button.transform.position;
		if (header != null)
		{
			header.text = button.header;
		}
		if (description != null)
		{
			description.text = button.description;
		}
		if(image != null)
		{
			image.sprite = button.imageSprite;
		}
		// This is set before SetActive so that an Awake triggered by the activation sees it.
		showRequested = true;
		gameObject.SetActive(true);
	}
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
