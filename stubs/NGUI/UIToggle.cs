// Stand-in for NGUI's UIToggle: a click flips value; a change of value runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private bool _value;

	public bool value
	{
		get { return _value; }
		set
		{
			if (_value == value) return;
			_value = value;
			EventDelegate.Execute(onChange);
		}
	}

	protected virtual void OnClick()
	{
		value = !value;
	}
}
