/*
 * Checkbox-style button whose state is kept in isON and mirrored on the checkMark object. Check,
 * SetCheckBox and ClickButton all update both, and Start syncs the mark, which starts unchecked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour {
    [SerializeField]
    public Button button;
    [SerializeField]
    public Text title;
    public GameObject checkMark;

    private bool isON;

    void Start() {
        checkMark.SetActive(isON);
    }


    public bool Check {
        get {
            return isON;
        }
        set {
            isON = value;
            checkMark.SetActive(value);
        }
    }

    public void SetCheckBox(bool toggle) {
        isON = toggle;
        checkMark.SetActive(isON);
    }

    public void ClickButton() {
        SetCheckBox(!isON);
    }
}
