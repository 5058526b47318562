/*
 * Wraps one star slot. The Animator's Show bool shows or hides it, and HideFilledStar also
 * disables the fill image. Separate calls replay the flying animation and the explosion particles.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarController : MonoBehaviour
{
    public Animator animator;
    public Image filledStar;
    public ParticleSystem explosion;

    public void HideFilledStar()
    {
        animator.SetBool("Show", false);
        filledStar.enabled = false;
    }

    public void ShowStars()
    {
        animator.SetBool("Show", true);
    }

    public void AnimateStar()
    {
        animator.Play("FlyingStars", 0, 0f);
    }

    public void PlayStarExplosion()
    {
        explosion.Play();
    }
}
