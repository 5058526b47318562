/// <summary>
/// One named request parameter.
/// </summary>
public class APIParameter
{
	public string name;
	public string value;

	public APIParameter(string name, string value)
	{
		this.name = name;
		this.value = value;
	}
}
