/// <summary>
/// Sprite colour keys: green, red, blue, gray, or 50 percent alpha.
/// </summary>
public enum SpriteColor {
	spriteGreen = 0,
	spriteRed = 1,
	spriteBlue = 2,
	spriteGray = 3,
	alpha_50 = 4,
}
