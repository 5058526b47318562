/*
 * On Start, replaces the attached Text with the localized textKey, falling back to defaultText.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLocalization : MonoBehaviour {
	public string textKey;
	public string defaultText;

	void Start() {
		Text text = GetComponent<Text>();
		text.text = Util.GetWord(textKey, defaultText);
	}
}
