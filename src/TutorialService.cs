/// <summary>
/// Makes the tutorial service build every lesson as a LondonLesson with the given texts.
/// </summary>
public class TutorialService : BaseTutorialService<TutorialService>
{
    protected override BaseLesson CreateLesson(string name, string title, string description, string okButtonTitle)
    {
        return new LondonLesson(name, title, description, okButtonTitle);
    }
}
