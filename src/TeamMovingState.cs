/// <summary>
/// Team movement state: initial, running or stopped.
/// </summary>
public enum TeamMovingState {
	Initial = 0,
	Run = 1,
	Stop = 2,
}
