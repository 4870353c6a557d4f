using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ButtonObject : MonoBehaviour
{
	private UILabel _label;
	private UIButton _button;
	public List<EventDelegate> onClick;

	public Color _disabledColor = Color.gray;
	public Color _enabledColor = Color.white;

	void Awake()
	{
		_label = this.transform.Find("Label").GetComponent<UILabel>();
		_button = this.GetComponent<UIButton>();

		// This shares the UIButton's list, so delegates added here fire on its click.
		onClick = _button.onClick;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void SetDisabledColor(Color c) //We need a different function in case we want to set this color seperate from SetDisabled
	{
		_disabledColor = c;
	}

	public void SetEnabledColor(Color c)
	{
		_enabledColor = c;
	}

	public void SetDisabledEnabledColors(Color d, Color e)
	{
		_disabledColor = d;
		_enabledColor = e;
	}

	/// <summary>
	/// The label colour follows the enabled state, because the disabled look comes from the label
	/// colour.
	/// </summary>
	public void Enable(bool b = true)
	{
		_button.isEnabled = b;
		EnableLabel(b);
	}

	private void EnableLabel(bool b)
	{
		if(!b)
		{
			_label.color = _disabledColor;
		}
		else
		{
			_label.color = _enabledColor;
		}
	}

	private void OnPress(bool isPressed)
	{
	}
}
