/// <summary>
/// A scene's build index and name. Scenes are compared and loaded by name.
/// </summary>
public class SceneNameData
{
	public readonly int sceneIndex;
	public readonly string sceneName;

	public SceneNameData(int sceneIndex, string sceneName)
	{
		this.sceneIndex = sceneIndex;
		this.sceneName = sceneName;
	}

	public override string ToString()
	{
		return sceneName;
	}
}
