/// <summary>
/// Wraps one chat error message text, fixed at construction and only read afterwards.
/// </summary>
public class ChatError {

	private string errorMessage;

	public ChatError(string message){
		errorMessage = message;
	}

	public string ErrorMessage{
		get{
			return errorMessage;
		}
	}
}
