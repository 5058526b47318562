/// <summary>
/// One step of the in-battle tutorial, read from the level's tutorial JSON. Board positions are
/// written as [column, row] counted from 1, as designers number slots; the corrected getters give
/// the board's zero-based positions.
/// </summary>
public class GameplayTutorialAction
{
	public enum ActionType
	{
		Message,
		Drag,
		Dragging,
		StartFight,
		X2Speed,
		WaitForNextWave,
		WaitForEnding,
		ResumeEnding,
		WaitForCharacterAction,
		ResumeCharacterActions,
		WaitForDuration,
		Image,
		Conversation,
		HoldPortrait,
		HeroActiveAbility,
		BlockActiveAbility,
		DisableFeatures,
		FinishTutorial,
		GoToWorldmap
	}

	public readonly ActionType type;
	public readonly float delay;
	public readonly string key;
	public readonly string msg;
	public readonly string sprite;
	public readonly string title_key;
	public readonly string title_msg;
	public readonly int disable_active;
	public readonly int disable_passive;
	public readonly int disable_blast;
	public readonly string analytics_event;
	public readonly int value;
	public readonly int[] src;
	public readonly int[] dest;

	public bool ValueBool
	{
		get { return value != 0; }
	}

	public IntVector2 GetCorrectedSrc()
	{
		return GetCorrectedPosition(src);
	}

	public IntVector2 GetCorrectedDest()
	{
		return GetCorrectedPosition(dest);
	}

	/// <summary>
	/// The message text in the current language, with msg as the text when key has no word.
	/// </summary>
	public string GetMessage()
	{
		if (string.IsNullOrEmpty(key))
		{
			return msg;
		}

		return Util.GetWord(key, msg);
	}

	static IntVector2 GetCorrectedPosition(int[] position)
	{
		if (position == null || position.Length < 2)
		{
			return IntVector2.zero;
		}

		return new IntVector2(position[0] - 1, position[1] - 1);
	}
}
