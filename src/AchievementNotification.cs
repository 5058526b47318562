/*
 * Keeps a badge count of achievements that are unlocked but not yet claimed. On Awake it counts
 * them from the service's visible list and subscribes to the rest: locked ones report when they
 * unlock, which adds one to the count, and any unclaimed one reports when it is claimed, which
 * triggers a full unsubscribe and recount. OnDestroy removes the handlers so the achievements keep
 * no reference to a destroyed badge.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

#pragma warning disable 0219
public class AchievementNotification : MonoBehaviour {
    #region Variables
    public GameObject notificationBackground;
    public Text notificationText;

    /// <summary>
    /// Count shown on the badge; it rises by one on each unlock and is rebuilt from scratch on each
    /// claim.
    /// </summary>
    private int achievementNumber;
    private List<AchievementVO> visibleAchievements = new List<AchievementVO>();
    #endregion
    #region UnityMethods
    void Awake() {
        CheckForUnlockedAchievements();
    }

    void OnDestroy()
    {
        UnsubscribeFromAchievements();
    }
    #endregion
    #region PrivateMethods
    private void CheckForUnlockedAchievements() {
        // Clears the old list before replacing it with the service's list, which the service
        // builds anew on each call.
        visibleAchievements.Clear();
        visibleAchievements = ApiHandleService<AchievementService>.Instance.VisibleAchievements;

        this.achievementNumber = 0;

        // Claimed achievements are skipped entirely, so they neither count nor get handlers.
        foreach (AchievementVO achievement in visibleAchievements) {
            if (!achievement.IsClaimed) {
                if (achievement.IsUnlocked) {
                    this.achievementNumber += 1;
                }
                else {
                    achievement.AchievementUnlockedEvent += new AchievementVO.AchievementUnlockedHandler(AchievementUnlocked);
                }
                achievement.AchievementClaimEvent += new AchievementVO.AchievementHandler(AchievementClaimed);
            }
        }

        UpdateAchievementNumber();
    }

    private void AchievementUnlocked(AchievementVO achievement)
    {
        this.achievementNumber += 1;
        UpdateAchievementNumber();
    }

    private void AchievementClaimed()
    {
        // Unsubscribing from the old list before the recount keeps handlers from being added twice
        // to achievements that are still listed.
        UnsubscribeFromAchievements();
        CheckForUnlockedAchievements();
    }

    private void UpdateAchievementNumber() {
        // Values at or below zero are clamped to zero and hide the badge; any other value shows it
        // with the number as text, so 3 shows "3".
        if (this.achievementNumber <= 0) {
            this.achievementNumber = 0;
            this.notificationBackground.SetActive(false);
        }
        else {
            if (!this.notificationBackground.activeInHierarchy) {
                this.notificationBackground.SetActive(true);
            }
            this.notificationText.text = achievementNumber + "";
        }
    }

    private void UnsubscribeFromAchievements()
    {
        if (visibleAchievements != null)
        {
            foreach (AchievementVO achievement in visibleAchievements)
            {
                // Removes handlers regardless of the achievement's current state.
                achievement.AchievementUnlockedEvent -= new AchievementVO.AchievementUnlockedHandler(AchievementUnlocked);
                achievement.AchievementClaimEvent -= new AchievementVO.AchievementHandler(AchievementClaimed);
            }
        }
    }
    #endregion
}
