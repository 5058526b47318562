/// <summary>
/// How far the player got with one offer, kept on the device: the levels and login day it was
/// last shown at, the day it was first shown, how often, and whether it was bought.
/// </summary>
public class OfferProgressVO
{
	public string id;
	public int lastGameLevel;
	public int lastUserLevel;
	public int initShowDay;
	public int showDay;
	public int attemptsNumber;
	public bool isFinished;
}
