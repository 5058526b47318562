using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Floating number or label shown over a unit; it removes itself after lifetime seconds.
/// </summary>
public class HPChangedTextEffect : MonoBehaviour
{
	public Text label;
	public float lifetime = 1.5f;

	public string Message
	{
		get { return label != null ? label.text : string.Empty; }
	}

	public void Init(string message)
	{
		if (label != null)
		{
			label.text = message;
		}

		Destroy(gameObject, lifetime);
	}
}
