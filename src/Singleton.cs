using UnityEngine;

/// <summary>
/// MonoBehaviour singleton. Instance returns the cached component, else one found in the loaded
/// scenes, else a new object holding it that survives scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T _instance;

	private static readonly object instanceLock = new object();

	public static T Instance
	{
		get
		{
			// A live cached instance is returned without asking the engine anything, so worker
			// threads can read it.
			T cached = _instance;
			if (!ReferenceEquals(cached, null) && cached != null)
			{
				return cached;
			}

			lock (instanceLock)
			{
				if (_instance == null)
				{
					_instance = (T)FindObjectOfType(typeof(T));

					if (_instance == null)
					{
						GameObject holder = new GameObject(typeof(T).Name);
						_instance = holder.AddComponent<T>();
						DontDestroyOnLoad(holder);
					}
				}
				return _instance;
			}
		}
	}
}
