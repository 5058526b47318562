/*
 * Stand-in for DOTween (Demigiant): the getter, setter and callback delegates its tweens take.
 */
namespace DG.Tweening {
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
	public delegate void TweenCallback();
}
