/// <summary>
/// Tells a line-shaped area-of-effect part from an area-shaped one.
/// </summary>
public enum AOEPartType{
	Line,
	Area
}
