/// <summary>
/// Health regeneration size, small or big; Small is the default.
/// </summary>
public enum HealthRegenType {
	Small = 0,
	Big = 1,
}
