// Stand-in for NGUI's UIProgressBar: a value from 0 to 1 and the bar's alpha.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	private float _value = 1f;

	public float alpha = 1f;

	public float value
	{
		get { return _value; }
		set { _value = Mathf.Clamp(value, 0f, 1f); }
	}
}
