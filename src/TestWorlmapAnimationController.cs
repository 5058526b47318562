/*
 * Test hooks for the world map animation. RunAnimation initialises settings, force-starts the
 * UIController and shows the pending-messages badge with a fixed count of 3. ResetAnimation hides
 * the UI.
 */
using UnityEngine;

public class TestWorlmapAnimationController : MonoBehaviour
{
    UIController uiController;
    // Start is called before the first frame update
    void Start()
    {
        // Needs an object tagged UIManager that holds a UIController, or Start throws.
        uiController = GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIController>();
    }
    public void RunAnimation()
    {
        UISettingsManager.Instance.InitSettings();
        uiController.ForceStart();
        MessageUIManager messageUIManager = FindObjectOfType<MessageUIManager>();
        messageUIManager.pendingMessageUI.SetActive(true);
        messageUIManager.pendingMessagesText.text = "3";
    }
    public void ResetAnimation()
    {
        uiController.HideUI();
    }
}
