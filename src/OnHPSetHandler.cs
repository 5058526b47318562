/// <summary>
/// Callback that receives the character whose HP was set.
/// </summary>
public delegate void OnHPSetHandler(BaseCharacterUnit sender);
