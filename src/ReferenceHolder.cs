/*
 * Awake publishes the component as instance. OnDestroy clears it only if it is still that same
 * object, so destroying an older holder does not wipe a newer one.
 */
using UnityEngine;

/// <summary>
/// Scene-wide holder of shared effect prefabs and element colours, reachable through the static
/// instance.
/// </summary>
public class ReferenceHolder : MonoBehaviour
{
	public static ReferenceHolder instance;

	public GameObject runFx;
	public GameObject SlashFx;

	public Color red = Color.red;
	public Color blue = Color.blue;
	public Color yellow = Color.yellow;
	public Color purple = new Color(0.5f, 0f, 0.5f);
	public Color green = Color.green;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public Color GetColor(Colors color)
	{
		switch (color)
		{
			case Colors.Red:
				return red;
			case Colors.Blue:
				return blue;
			case Colors.Yellow:
				return yellow;
			case Colors.Purple:
				return purple;
			case Colors.Green:
				return green;
		}

		// Any Colors value without a case falls back to white.
		return Color.white;
	}
}
