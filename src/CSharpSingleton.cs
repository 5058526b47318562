/// <summary>
/// Plain C# singleton, created on first read of Instance.
/// </summary>
public class CSharpSingleton<T> where T : new()
{
	private static T instance;
	private static readonly object instanceLock = new object();

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				lock (instanceLock)
				{
					if (instance == null)
					{
						instance = new T();
					}
				}
			}
			return instance;
		}
	}
}
