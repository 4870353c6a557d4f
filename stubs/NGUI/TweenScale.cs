// Stand-in for NGUI's TweenScale: tweens the object's local scale.
using UnityEngine;

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor)
	{
		transform.localScale = from + (to - from) * factor;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = go.GetComponent<TweenScale>();
		tween.from = go.transform.localScale;
		tween.to = scale;
		// a new tween: callers add their finish handler after each Begin
		tween.onFinished.Clear();
		tween.Restart(duration);
		return tween;
	}
}
