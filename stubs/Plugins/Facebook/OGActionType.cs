/*
 * Stand-in for the Facebook SDK for Unity (6.x): what a game request asks of its recipients.
 */
public enum OGActionType {
	Send,
	AskFor,
	Turn
}
