namespace LanmeTra.Singleton
{
	/// <summary>
	/// The library's name for the game's Singleton; both share one instance per type.
	/// </summary>
	public class Singleton<T> : global::Singleton<T> where T : UnityEngine.MonoBehaviour
	{
	}
}
