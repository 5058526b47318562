/*
 * Drives one conversation portrait through two animator flags: Show brings it on top, points the
 * given camera at its render texture and sets it active and visible, SendToBack keeps it visible
 * but inactive, and Hide clears both.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConversationCharacterController:MonoBehaviour
{
    private const string animationVisible = "visible";
    private const string animationActive = "active";
    public Animator animator;
    public RawImage characterTexture;

    public void Show(Camera camera)
    {
        // Moving it last among its siblings draws it above the other portraits.
        this.transform.SetAsLastSibling();
        camera.targetTexture = this.characterTexture.texture as RenderTexture;
        this.characterTexture.gameObject.SetActive(true);
		
        this.animator.SetBool(ConversationCharacterController.animationActive, true);
        this.animator.SetBool(ConversationCharacterController.animationVisible, true);
    }

    public void Hide()
    {
        this.animator.SetBool(ConversationCharacterController.animationActive, false);
        this.animator.SetBool(ConversationCharacterController.animationVisible, false);
    }

    public void SendToBack()
	{
        this.animator.SetBool(ConversationCharacterController.animationVisible, true);
        this.animator.SetBool(ConversationCharacterController.animationActive, false);
	}
}
