/// <summary>
/// Whether an action claims or sends; Claim is the zero default.
/// </summary>
public enum ActionType {
	Claim = 0,
	Send = 1,
}
