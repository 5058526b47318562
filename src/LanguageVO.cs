/// <summary>
/// One language the game's words come in (GameWordService keeps them by locale).
/// </summary>
public class LanguageVO
{
}
