/*
 * Stand-in for the Facebook SDK for Unity (6.x): the callbacks of FB.
 */
namespace Facebook {
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate(FBResult result);
}
