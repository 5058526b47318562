/*
 * Shows one difficulty option of a level. Init looks the level up by id and fills in the
 * difficulty text, the stamina cost and a sprite chosen from an inspector list keyed by
 * difficulty. The lobby count label is filled separately by SetLobbyCount.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class DifficultyUIEntry : MonoBehaviour
{
	[Serializable]
	public struct KeySpritePair
	{
		public string key;
		public Sprite sprite;
	}

	public string LevelId { get; private set; }

	public LevelVO Level { get; private set; }

	public Text difficultyLabel;
	public Text staminaCostLabel;
	public Text lobbyCountLabel;
	public Button button;

	public Image difficultyImage;
	public List<KeySpritePair> difficultySprites = new List<KeySpritePair> ();

	public void Init (string levelId)
	{
		LevelId = levelId;
		Level = ApiHandleService<LevelService>.Instance.GetLevel (LevelId);
		UpdateGraphic ();
	}

	/// <summary>
	/// Stays null until SetLobbyCount is first called, so callers can tell "no count yet" apart
	/// from zero.
	/// </summary>
	public int? LobbyCount { get; private set; }

	public void SetLobbyCount (int count)
	{
		LobbyCount = count;
		lobbyCountLabel.text = count.ToString ();
	}

	private void UpdateGraphic ()
	{
		difficultyLabel.text = Util.GetWord (Level.difficulty, Level.difficulty);
		staminaCostLabel.text = Level.stamina_cost.ToString ();

		// Falls back to the empty sprite when no pair matches. If keys are duplicated, the first
		// one in list order wins.
		Sprite sprite = SpriteManager.Instance.EmptySprite;
		foreach (var pair in difficultySprites) {
			if (pair.key == Level.difficulty) {
				sprite = pair.sprite;
				break;
			}
		}

		difficultyImage.sprite = sprite;
	}
}
