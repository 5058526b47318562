/// <summary>
/// One named achievement value waiting in the batch for the server.
/// </summary>
public class PropertyToSave
{
	public float propertyValue;
	public string propertyName = string.Empty;

	public PropertyToSave()
	{
	}
}
