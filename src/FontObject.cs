/*
 * Serializable record pairing a language with its font and a visual size multiplier.
 */
using UnityEngine;
using System;

[System.Serializable]
public class FontObject {
	public string	language;
	public Font 	font;
	// font size multiplier (changes when default font is different - so font will match visually)
	public float 	sizeMultiplier;
}
