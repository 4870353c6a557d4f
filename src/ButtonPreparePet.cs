using UnityEngine;

/// <summary>
/// A companion slot on the dungeon prepare screen. A click on the slot calls the add callback to
/// pick a pet; its Remove button, shown while a pet is in the slot, calls the remove callback.
/// </summary>
public class ButtonPreparePet : MonoBehaviour
{
	private UIButton _button;
	private UIButton _removeButton;
	private UILabel _name;
	private UILabel _desc;
	private UISprite _sprite;
	private string _id;
	private GenericCallback<ButtonPreparePet> _addCallback;
	private GenericCallback<ButtonPreparePet> _removeCallback;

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
		EventDelegate.Add(_button.onClick, _OnAddClick);
		_removeButton = transform.Find("RemoveButton").GetComponent<UIButton>();
		_removeButton.transform.Find("Label").GetComponent<UILabel>().text = "Remove";
		EventDelegate.Add(_removeButton.onClick, _OnRemoveClick);
		_removeButton.gameObject.SetActive(false);
		_name = transform.Find("Label").GetComponent<UILabel>();
		_desc = transform.Find("Desc").GetComponent<UILabel>();
		_sprite = transform.Find("Sprite").GetComponent<UISprite>();
	}

	public string GetId()
	{
		return _id;
	}

	public void SetAddCallback(GenericCallback<ButtonPreparePet> callback)
	{
		_addCallback = callback;
	}

	public void SetRemoveCallback(GenericCallback<ButtonPreparePet> callback)
	{
		_removeCallback = callback;
	}

	/// <summary>
	/// A null id empties the slot.
	/// </summary>
	public void SetText(string id, string name, string sprite, string desc)
	{
		Awake();
		_id = id;
		_name.text = name;
		_sprite.spriteName = sprite;
		_desc.text = desc;
		_removeButton.gameObject.SetActive(id != null);
	}

	private void _OnAddClick()
	{
		if (_addCallback != null)
		{
			_addCallback(this);
		}
	}

	private void _OnRemoveClick()
	{
		if (_removeCallback != null)
		{
			_removeCallback(this);
		}
	}
}
