/// <summary>
/// Stat comparison outcome: same, statIsWorth or better; same is the default.
/// </summary>
public enum StatColor {
	statIsTheSame = 0,
	statIsWorth = 1,
	statIsBetter = 2,
}
