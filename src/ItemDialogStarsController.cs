using UnityEngine;

/// <summary>
/// Star row of an item: as many slots as the item can reach (max_stars), filled up to its stars.
/// </summary>
public class ItemDialogStarsController : MonoBehaviour
{
    [Tooltip("Filled star of each slot, in order")]
    public GameObject[] stars;
    [Tooltip("Empty star of each slot, in order")]
    public GameObject[] emptyStars;
    public string newStarTrigger = "Show";

    /// <param name="animateNewStar">the last filled star plays its appearing animation</param>
    public void UpdateStars(ItemInfoVO itemInfo, bool animateNewStar)
    {
        int maxStars = Mathf.Max(itemInfo.max_stars, itemInfo.stars);
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(i < itemInfo.stars);
            if (emptyStars != null && i < emptyStars.Length)
            {
                emptyStars[i].SetActive(i >= itemInfo.stars && i < maxStars);
            }
        }

        if (animateNewStar && itemInfo.stars > 0 && itemInfo.stars <= stars.Length)
        {
            Animator starAnimator = stars[itemInfo.stars - 1].GetComponent<Animator>();
            if (starAnimator != null)
            {
                starAnimator.SetTrigger(newStarTrigger);
            }
        }
    }
}
