/// <summary>
/// What the world map should do when the player comes back to it from another scene.
/// </summary>
public static class SceneWorldMap
{
	public enum ReturnWorldMapState
	{
		None,
		OpeningGachaDialog
	}

	public static ReturnWorldMapState ReturnState = ReturnWorldMapState.None;
}
