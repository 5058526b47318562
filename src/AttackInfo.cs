/// <summary>
/// Per-hit flags telling whether an attack was critical or blocked.
/// </summary>
public struct AttackInfo {
	public bool isCritical;
	public bool isBlocked;
}
