/*
 * Switches a button between two looks: localized "Select All" text on a green image, or "Select
 * None" text on a grey one.
 */
using UnityEngine;
using UnityEngine.UI;

public class CSelectAllButton : MonoBehaviour {
	public Image btnSelectAllImage;
	public Text txtSelectAll;

	public CSelectAllButton()
	{

	}

	public void ShowSelectAll()
    {
        txtSelectAll.text = Util.GetWord("select_all_button", "Select All");
		btnSelectAllImage.color = Color.green;
	}

	public  void ShowSelectNone()
    {
        txtSelectAll.text = Util.GetWord("select_none_button", "Select None");
		btnSelectAllImage.color = Color.grey;
	}
}
