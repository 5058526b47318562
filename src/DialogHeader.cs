using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Header view of a dialog; InfinityBaseDialogClass takes its parts over when it builds one.
/// </summary>
public class DialogHeader : MonoBehaviour
{
    public Button backButton;
    public Button closeButton;
    public Image headerImage;
    public Button questionButton;
    public Text backButtonText;
    public Text closeButtonText;
    public Text questionButtonText;
    public GameObject titleWrapper;
    public GameObject underTitleWrapper;
    public GameObject aboveTitleWrapper;
    public Text title;
    public GameObject bottomBorder;
}
