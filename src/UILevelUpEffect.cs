/*
 * Plays the character dialog's level-up effect. OnUpgradeBtnClick shows the object and starts the
 * effect, which runs the particles and the model's upgrade animation, writes the new level, waits
 * effectDuration, then raises FinishPlayEffectEvent. SetCharacter must come first, or the level
 * text stays unchanged.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level-up effect of the character dialog: particles, the model's upgrade animation and the new
/// level, then FinishPlayEffectEvent.
/// </summary>
public class UILevelUpEffect : MonoBehaviour
{
    public ParticleSystem levelUpParticles;
    public Text levelText;
    public float effectDuration = 1.5f;

    [HideInInspector]
    public CharacterUIAnimationController animController;
    public Action FinishPlayEffectEvent;

    PlayerCharacterRO character;

    public void SetCharacter(PlayerCharacterRO character)
    {
        this.character = character;
    }

    public void OnUpgradeBtnClick()
    {
        gameObject.SetActive(true);
        // Stopping the earlier run means repeated clicks restart the wait, and only the latest run
        // raises FinishPlayEffectEvent.
        StopAllCoroutines();
        StartCoroutine(PlayEffect());
    }

    IEnumerator PlayEffect()
    {
        if (levelUpParticles != null)
        {
            levelUpParticles.Play();
        }
        if (animController != null)
        {
            animController.PlayUpgrading();
        }
        if (levelText != null && character != null)
        {
            levelText.text = string.Format(Util.GetWord("level_up_to", "Level {0}"), character.Level);
        }

        // This wait uses scaled game time, so it does not end while Time.timeScale is zero.
        yield return new WaitForSeconds(effectDuration);

        if (FinishPlayEffectEvent != null)
        {
            FinishPlayEffectEvent();
        }
    }
}
