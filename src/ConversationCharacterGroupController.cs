/*
 * Shows one side's speaker by cycling through portrait controllers and rebuilding the model under
 * modelContainer, which the shared camera renders into the active portrait. Portrait and model
 * change only when the character changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConversationCharacterGroupController: MonoBehaviour
{
    public List<ConversationCharacterController> characters;
    public Transform modelContainer;
    public Camera camera;

    private CharacterInfoVO currentCharacterVO;
    private ConversationCharacterController currentCharacter;
    private int characterIndex;
    private GameObject currentModel;

    public void ShowCharacter(CharacterInfoVO characterInfo)
    {
        // Rebuilds on first use or for a different character; repeated calls for the same one just
        // re-show the current portrait.
        if (this.currentCharacter == null || this.currentCharacterVO != characterInfo)
        {
            this.currentCharacterVO = characterInfo;
            if (this.currentCharacter != null)
            {
                this.currentCharacter.Hide();
            }

            this.currentCharacter = this.GetNextCharacter();
            this.currentCharacter.Show(this.camera);

            if (this.currentModel != null)
            {
                GameObject.Destroy(this.currentModel);
            }

            this.currentModel = ModelManager.Instance.CreateModel(null, characterInfo.src);
            if (this.currentModel != null)
            {
                this.currentModel.transform.SetParent(this.modelContainer.transform, false);
                CharacterUIAnimationController characterAnimation = this.currentModel.GetComponent<CharacterUIAnimationController>();
                characterAnimation.PlayConversationIdle();
                // Unscaled time keeps the idle animation running while Time.timeScale is 0; the
                // model must carry a CharacterUIAnimationController.
                characterAnimation.modelAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
            }
        }
        else
        {
            this.currentCharacter.Show(this.camera);
        }

        this.camera.enabled = true;
    }

    private ConversationCharacterController GetNextCharacter()
    {
        // Cycles the index, so with two or more controllers the hidden portrait and the newly
        // shown one differ; from index 0 with two entries the calls pick 1, then 0. characters
        // must not be empty.
        this.characterIndex = (this.characterIndex + 1) % this.characters.Count;
        return this.characters[this.characterIndex];
    }

    public void SendToBack()
    {
        if (this.currentCharacter == null)
        {
            return;
        }

        this.currentCharacter.SendToBack();
        this.camera.enabled = false;
    }

    public void HideAll()
    {
        this.camera.enabled = false;
        // Clearing the character makes the next ShowCharacter rebuild even for the same character.
        this.currentCharacterVO = null;
        if (this.currentModel != null)
        {
            GameObject.Destroy(this.currentModel);
        }

        foreach (ConversationCharacterController character in this.characters)
        {
            character.Hide();
        }
    }
}
