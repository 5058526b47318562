/// <summary>
/// Battle phases in order; the default is LoadLevel, and None is 7.
/// </summary>
public enum WaitState {
	LoadLevel = 0,
	InitControllers = 1,
	SetCharactersPosition = 2,
	PrepareToFight = 3,
	Fight = 4,
	Lose = 5,
	Win = 6,
	None = 7,
}
