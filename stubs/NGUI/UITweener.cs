// Stand-in for NGUI's UITweener: runs from 0 to 1 over duration seconds of frames, then
// disables itself and runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	protected float _factor;

	protected abstract void OnUpdate(float factor);

	protected void Restart(float seconds)
	{
		duration = seconds;
		_factor = 0f;
		enabled = true;
	}

	void Update()
	{
		_factor = duration > 0f ? Mathf.Min(1f, _factor + Time.deltaTime / duration) : 1f;
		OnUpdate(_factor);
		if (_factor >= 1f)
		{
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}
}
