/*
 * How Chartboost treats the status bar; Ignore is the zero default.
 */
namespace ChartboostSDK {
public enum CBStatusBarBehavior {
	Ignore = 0,
	RespectButtons = 1,
	Respect = 2
}
}
