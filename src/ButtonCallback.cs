/// <summary>
/// Click handler of a button built by a context menu.
/// </summary>
public delegate void ButtonCallback();
