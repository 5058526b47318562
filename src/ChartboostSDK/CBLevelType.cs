/*
 * Chartboost level-tracking categories numbered 1 to 5; no member is 0.
 */
namespace ChartboostSDK {
public enum CBLevelType {
	HIGHEST_LEVEL_REACHED = 1,
	CURRENT_AREA = 2,
	CHARACTER_LEVEL = 3,
	OTHER_SEQUENTIAL = 4,
	OTHER_NONSEQUENTIAL = 5,
}
}
