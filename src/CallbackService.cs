/// <summary>
/// Declares only CallbackAction, a parameterless void delegate type, and nothing else.
/// </summary>
public  abstract class  CallbackService {
	public delegate void CallbackAction();
}
