/*
 * Plays a list of speeches in a dialog box, with the speaker's portrait on the left or right side.
 * StartConversation shows the box and the first speech, and each tap types the next page, jumps to
 * the end of the page being typed, or moves to the next speech. Text is split into pages by what
 * the Text component can show: typing stops once text overflows, and the unshown rest stays in
 * currentSpeechRemainingText. When speeches run out, portraits and box are hidden, then after
 * callbackDelay the object is destroyed and the callback runs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class ConversationController:MonoBehaviour
{
    private const string animationVisible = "visible";
    public Text conversationText;
    public GameObject nextArrow;
    public float textDelay = 0.02f;
    public int textSpeed = 5;

    public float callbackDelay = 0.5f;

    public ConversationCharacterGroupController leftCharacter;
    public ConversationCharacterGroupController rightCharacter;

    public Animator animator;

    private Coroutine displayRemainingTextRoutine;
    /// <summary>
    /// Becomes empty once the last page of a speech is finished; the next tap then moves on to the
    /// next speech.
    /// </summary>
    private bool IsTextInProgress { get { return !string.IsNullOrEmpty(this.currentSpeechRemainingText); } }
    private bool IsTextAnimationInProgress { get { return this.displayRemainingTextRoutine != null; } }

    private List<ConversationSpeechVO> currentConversation;
    private int currentSpeechIndex;

    private ConversationSpeechVO currentSpeech;
    private string currentSpeechMessage;
    private string currentSpeechRemainingText;

    private Action callback;

    public void OnPlayerTap()
    {
        if (this.currentConversation == null || this.currentConversation.Count == 0)
        {
            return;
        }

        // Remaining text with no typing running means a finished page has more after it, so the
        // tap types the next page; during typing the tap shows the full page at once.
        if (this.IsTextInProgress)
        {
            if (!this.IsTextAnimationInProgress)
            {
                this.DisplayRemainingText();
            }
            else
            {
                this.FinishDisplayRemainingText();
            }
        }
        else
        {
            this.DisplayNextSpeech();
        }
    }

    public void StartConversation(List<ConversationSpeechVO> conversation, Action callback)
    {
        this.currentConversation = conversation;
        this.callback = callback;
        // A null or empty list still goes through EndConversation, so the object is destroyed and
        // the callback runs after callbackDelay.
        if (this.currentConversation == null || this.currentConversation.Count == 0)
        {
            this.EndConversation();
            return;
        }

        this.animator.SetBool(ConversationController.animationVisible, true);

        this.currentSpeechIndex = 0;
        this.DisplayNextSpeech();
    }

    private void HideAllCharacters()
    {
        this.leftCharacter.HideAll();
        this.rightCharacter.HideAll();
    }

    private void DisplayNextSpeech()
    {
        this.currentSpeech = null;
        this.currentSpeechMessage = null;
        // Skips null entries and entries with an empty message.
        while (this.currentSpeechIndex < this.currentConversation.Count)
        {
            this.currentSpeech = this.currentConversation[this.currentSpeechIndex];
            this.currentSpeechIndex++;
            if (this.currentSpeech != null)
            {
                this.currentSpeechMessage = this.currentSpeech.GetMessage();
            }

            if (!string.IsNullOrEmpty(this.currentSpeechMessage))
            {
                break;
            }
        }

        // The conversation ends when no entry was left to examine or the last one examined was
        // null.
        if (this.currentSpeech != null)
        {
            CharacterInfoVO characterInfo = this.GetCharacterInfo(this.currentSpeech);
            string speakerName = string.Empty;
            if (characterInfo != null)
            {
                // A speech with no character id, or one not found in the CMS list, gets no name
                // prefix and hides both sides.
                speakerName = characterInfo.Name + ": ";
            }

            this.ShowCharacter(this.currentSpeech, characterInfo);

            this.DisplayText(speakerName + this.currentSpeechMessage);
        }
        else
        {
            this.EndConversation();
        }
    }

    private CharacterInfoVO GetCharacterInfo(ConversationSpeechVO speech)
    {
        if (speech == null || string.IsNullOrEmpty(speech.character_cms_id))
        {
            return null;
        }

        CharacterInfoVO character = CMSinfoService.Instance.cmsInfo.characters.Find(c => c.id == speech.character_cms_id);
        return character;
    }

    /// <summary>
    /// A position other than Left or Right leaves both sides as they are.
    /// </summary>
    private void ShowCharacter(ConversationSpeechVO speech, CharacterInfoVO characterInfo)
    {
        if (characterInfo == null)
        {
            this.HideAllCharacters();
        }
        else if (speech.position == ConversationSpeechVO.CharacterPositionEnum.Left)
        {
            this.leftCharacter.ShowCharacter(characterInfo);
            this.rightCharacter.SendToBack();
        }
        else if (speech.position == ConversationSpeechVO.CharacterPositionEnum.Right)
        {
            this.rightCharacter.ShowCharacter(characterInfo);
            this.leftCharacter.SendToBack();
        }
    }

    private void DisplayText(string text)
    {
        this.StopDisplayRemainingText();
        this.currentSpeechMessage = text;
        this.currentSpeechRemainingText = text;
        this.DisplayRemainingText();
    }

    private void DisplayRemainingText()
    {
        this.StopDisplayRemainingText();
        this.displayRemainingTextRoutine = this.StartCoroutine(this.DisplayRemainingTextRoutineBody());
    }

    private void StopDisplayRemainingText()
    {
        if (this.displayRemainingTextRoutine != null)
        {
            this.StopCoroutine(this.displayRemainingTextRoutine);
            this.displayRemainingTextRoutine = null;
        }
    }

    private void FinishDisplayRemainingText()
    {
        this.StopDisplayRemainingText();
        this.StartCoroutine(this.FinishDisplayRemainingTextRoutineBody());
    }

    private IEnumerator DisplayRemainingTextRoutineBody()
    {
        yield return null;
        this.nextArrow.SetActive(false);

        int displayingCharacters = 0;
        int visibleCharacters = 0;

        this.conversationText.text = string.Empty;

        // Reveals textSpeed more characters every textDelay seconds until all are shown or the
        // Text shows fewer than were set. Example with textSpeed 5 and 12 characters: 5, 10, 12.
        // If only 8 fit, setting 10 reads back 8 and typing stops.
        while (displayingCharacters == visibleCharacters && displayingCharacters < this.currentSpeechRemainingText.Length)
        {
            displayingCharacters += this.textSpeed;
            if (displayingCharacters > this.currentSpeechRemainingText.Length)
            {
                displayingCharacters = this.currentSpeechRemainingText.Length;
            }

            this.conversationText.text = this.currentSpeechRemainingText.Substring(0, displayingCharacters);
            yield return new WaitForSeconds(this.textDelay);

            visibleCharacters = this.conversationText.cachedTextGenerator.characterCountVisible;
        }

        this.StartCoroutine(this.FinishDisplayRemainingTextRoutineBody());
        this.displayRemainingTextRoutine = null;
    }

    private IEnumerator FinishDisplayRemainingTextRoutineBody()
    {
        this.nextArrow.SetActive(true);
        // After one frame the Text has laid out the whole remaining text; the characters it shows
        // are cut off and the trimmed rest becomes the next page, so with 8 of 20 visible,
        // characters 8 onward remain.
        this.conversationText.text = this.currentSpeechRemainingText;
        yield return null;

        int visibleCharacters = this.conversationText.cachedTextGenerator.characterCountVisible;
        this.currentSpeechRemainingText = this.currentSpeechRemainingText.Substring(visibleCharacters).Trim();
    }

    private void EndConversation()
    {
        this.HideAllCharacters();
        this.animator.SetBool(ConversationController.animationVisible, false);
        this.StartCoroutine(this.DelayedCallback());
    }

    private IEnumerator DelayedCallback()
    {
        yield return new WaitForSeconds(this.callbackDelay);
        // Destroy takes effect at the end of the frame, so the callback below still runs.
        GameObject.Destroy(this.gameObject);

        if (this.callback != null)
        {
            this.callback();
        }
    }
}
