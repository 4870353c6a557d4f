// Stand-in for NGUI's UIToggle: a click flips value; a change of value runs onChange. Toggles that
// share a non-zero group are exclusive: one turned on turns the others off, and a click leaves the
// one that is on as it is.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public int group;

	private bool _value;

	public bool value
	{
		get { return _value; }
		set
		{
			if (_value == value) return;
			if (value && group != 0)
				foreach (UIToggle other in FindObjectsOfType<UIToggle>())
					if (other != this && other.group == group) other.value = false;
			_value = value;
			EventDelegate.Execute(onChange);
		}
	}

	protected virtual void OnClick()
	{
		if (group == 0 || !value) value = !value;
	}
}
