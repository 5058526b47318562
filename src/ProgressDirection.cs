/// <summary>
/// Direction a progress value moves: up, down or idle.
/// </summary>
public enum ProgressDirection {
	Up = 0,
	Down = 1,
	Idle = 2,
}
