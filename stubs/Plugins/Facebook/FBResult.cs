/*
 * Stand-in for the Facebook SDK for Unity (6.x): the answer to an FB call. Error is null on
 * success; Text is the JSON answer; Texture is the picture of a picture request.
 */
using UnityEngine;

public class FBResult {
	public string Error { get; private set; }
	public string Text { get; private set; }
	public Texture2D Texture { get; private set; }

	internal FBResult(string text, string error = null, Texture2D texture = null) {
		Text = text;
		Error = error;
		Texture = texture;
	}
}
