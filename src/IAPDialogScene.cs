/// <summary>
/// Scene an in-app purchase dialog opens from: world map or gameplay.
/// </summary>
public enum IAPDialogScene {
	Worldmap = 0,
	Gameplay = 1,
}
