/*
 * Sets a Text to Util.GetWord(key, default), with the label's authored text, read in Awake, as the
 * default.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedLabel : MonoBehaviour {
	public string key;
    Text textObj;
    string defaultValue;

	void Awake()
	{
        this.textObj = GetComponent<Text>();
        if (this.textObj != null)
        {
            this.defaultValue = this.textObj.text;
        }
	}

	void Start()
	{
		if (this.textObj != null && !string.IsNullOrEmpty(key))
		{
            this.textObj.text = Util.GetWord(key, this.defaultValue);
		}
	}
}
