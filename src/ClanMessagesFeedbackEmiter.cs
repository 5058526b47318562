/*
 * Shows a notice and refreshes and closes the clan screens when the clan service reports an
 * accepted join request or a kick-out. The event handlers are attached only once across all
 * instances through static state, so they stay bound to the first instance. When that instance has
 * been destroyed, Unity's overloaded null check sends each notice into a static queue instead. A
 * later instance's Start drains that queue, running one held notice per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClanMessagesFeedbackEmiter : MonoBehaviour
{
    public ClanUIManager clanManager;
    public MessageUIManager messageManager;

    private static Queue<System.Action> feedbackQueue = new Queue<System.Action>();
    /// <summary>
    /// Static so that new instances never add duplicate handlers to the service events.
    /// </summary>
    private static bool isInitialized = false;
    /// <summary>
    /// Most recently started instance, whose managers the notices refresh.
    /// </summary>
    private static ClanMessagesFeedbackEmiter current;

    void Start()
    {
        current = this;
        if(!isInitialized)
        {
            ApiHandleService<ClanService>.Instance.JoinRequestAcceptedEvent += JoinClanAcceptedFeedback;
            ApiHandleService<ClanService>.Instance.KickedOutEvent += KickedOutFromClanFeedback;
            isInitialized = true;
        }

        if(feedbackQueue.Count > 0)
        {
            StartCoroutine(DequeueFeedbacks());
        }
    }

    private IEnumerator DequeueFeedbacks()
    {
        while(feedbackQueue.Count > 0)
        {
            feedbackQueue.Dequeue()();
            yield return null;
        }
    }

    private void EmitFeedback(System.Action feedback)
    {
        // A destroyed MonoBehaviour compares equal to null in Unity even while its handler is
        // still invoked, which is how a missing screen is detected.
        if(this == null)
        {
            feedbackQueue.Enqueue(feedback);
        }
        else
        {
            feedback();
        }
    }

    private void JoinClanAcceptedFeedback(string clanName)
    {
        EmitFeedback(new System.Action(() =>
        {
            InGameNotificationManager.Instance.ShowMessage(
                string.Format(Util.GetWord("join_clan_accepted_feedback", "Join request was accepted by clan {0}"), clanName),
                InGameNotificationManager.MessageColor.White);

            current.clanManager.ChangeClanButton();
            current.messageManager.CloseMessageTabDialog();
            current.clanManager.CloseClanWindow();
        }));
    }

    private void KickedOutFromClanFeedback()
    {        
        EmitFeedback(new System.Action(() =>
        {
            InGameNotificationManager.Instance.ShowMessage(
                    string.Format(Util.GetWord("kick_out_clan_feedback", "You were kicked out from your clan")),
                    InGameNotificationManager.MessageColor.White);

            current.clanManager.ChangeClanButton();
            current.messageManager.CloseMessageTabDialog();
            current.clanManager.CloseClanWindow();
        }));
    }

    private void ChangeClanFlag()
    {
        clanManager.ChangeClanButton();
    }
}
