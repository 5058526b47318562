/*
 * Holds the world map's level-up, stats-update and text-change clips and plays each one on request
 * through the shared SoundManager.
 */
using UnityEngine;

public class WorldMapSoundController : MonoBehaviour 
{
	[Header("Level Up")]
	public AudioClip characterLevelUp;
	public AudioClip characterStatsUpdated;
	
	public AudioClip textChanged;

	public void PlayCharacterLevelUp()
	{
		Singleton<SoundManager>.Instance.PlayFx(characterLevelUp);
	}

	public void PlayCharacterStatsChanged()
	{
		Singleton<SoundManager> .Instance.PlayFx(characterStatsUpdated);
	}

	public void PlayTextChanged()
	{
		Singleton<SoundManager> .Instance.PlayFx(textChanged);
	}
}
