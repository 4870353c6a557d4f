using UnityEngine;

/// <summary>
/// A list entry with a name, a description and a picture. A click calls back with its id, and so
/// does the pointer moving over it, so the menu can show the entry's details.
/// </summary>
public class ButtonRecipe : MonoBehaviour
{
	private UIButton _button;
	private UILabel _name;
	private UILabel _desc;
	private UISprite _sprite;
	protected string _id;
	protected GenericCallback<string> _clickCallback;
	private GenericCallback<string> _hoverCallback;

	/// <summary>
	/// Also run by SetText, since the prepare screen's entries sit in a closed pane and are filled
	/// before their Awake.
	/// </summary>
	protected virtual void Awake()
	{
		if (_button != null)
		{
			return;
		}
		_button = GetComponent<UIButton>();
		EventDelegate.Add(_button.onClick, _OnClick);
		_name = transform.Find("Label").GetComponent<UILabel>();
		_desc = transform.Find("Desc").GetComponent<UILabel>();
		_sprite = transform.Find("Sprite").GetComponent<UISprite>();
	}

	public void SetInfo(string id, string name, string desc, string sprite, GenericCallback<string> onClick, GenericCallback<string> onHover)
	{
		SetText(id, name, sprite, desc);
		_clickCallback = onClick;
		_hoverCallback = onHover;
	}

	public virtual void SetText(string id, string name, string sprite, string desc)
	{
		Awake();
		_id = id;
		_name.text = name;
		_sprite.spriteName = sprite;
		_desc.text = desc;
	}

	protected virtual void _OnClick()
	{
		if (_clickCallback != null)
		{
			_clickCallback(_id);
		}
	}

	private void OnHover(bool isOver)
	{
		if (isOver && _hoverCallback != null)
		{
			_hoverCallback(_id);
		}
	}
}
