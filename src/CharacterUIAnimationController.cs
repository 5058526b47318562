using System.Collections;
using UnityEngine;

/// <summary>
/// Animations of a hero's 3D model in the menus. Evolving and upgrading play once and go back to
/// standing when their state ends.
/// </summary>
public class CharacterUIAnimationController : MonoBehaviour
{
    public Animator modelAnimator;
    public string standingState = "Standing";
    public string evolveState = "Evolve";
    public string upgradingState = "Upgrade";
    public string conversationIdleState = "ConversationIdle";

    public void PlayStanding()
    {
        Play(standingState);
    }

    public void PlayConversationIdle()
    {
        Play(conversationIdleState);
    }

    public void PlayEvolveOnce()
    {
        PlayOnce(evolveState);
    }

    public void PlayUpgrading()
    {
        PlayOnce(upgradingState);
    }

    void Play(string state)
    {
        StopAllCoroutines();
        modelAnimator.Play(state, -1, 0f);
    }

    void PlayOnce(string state)
    {
        Play(state);
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(BackToStanding());
        }
    }

    IEnumerator BackToStanding()
    {
        yield return new WaitForSeconds(modelAnimator.GetCurrentAnimatorStateInfo(0).length);
        modelAnimator.Play(standingState, -1, 0f);
    }
}
