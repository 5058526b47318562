/// <summary>
/// Holds an iOS receipt string and a token string.
/// </summary>
public struct iOSInfoStruct {
	public string receipt;
	public string token;
}
