using UnityEngine;

/// <summary>
/// An item on the dungeon prepare screen's belt. A click calls back with the item's id, which
/// takes the item off the belt.
/// </summary>
public class ButtonPrepareScreen : MonoBehaviour
{
	private UIButton _button;
	private UILabel _name;
	private UILabel _desc;
	private UISprite _sprite;
	private string _id;
	private GenericCallback<string> _callback;

	/// <summary>
	/// The slots sit in the closed prepare pane, so the town panel fills them before their Awake.
	/// </summary>
	private void Awake()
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

	public void SetCallback(GenericCallback<string> callback)
	{
		_callback = callback;
	}

	public void SetText(string id, string name, string sprite, string desc)
	{
		Awake();
		_id = id;
		_name.text = name;
		_sprite.spriteName = sprite;
		_desc.text = desc;
	}

	private void _OnClick()
	{
		if (_callback != null)
		{
			_callback(_id);
		}
	}
}
