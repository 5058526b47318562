/*
 * Reasons a Chartboost ad click can fail, including URI and age-gate problems.
 */
namespace ChartboostSDK {
public enum CBClickError {
	UriInvalid,
	UriUnrecognized,
	AgeGateFailure,
	Internal
}
}
