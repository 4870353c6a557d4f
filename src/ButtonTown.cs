using UnityEngine;

/// <summary>
/// A place on the world map, its id being the object's name. A click calls back with that id;
/// hovering shows the place's description until the pointer leaves or Close is called. Locked and
/// new places show a marker.
/// </summary>
public class ButtonTown : MonoBehaviour
{
	private UIButton _button;
	private UILabel _name;
	private UISprite _sprite;
	private UISprite _icon;
	private GameObject _info;
	private UILabel _desc;
	private GameObject _locked;
	private GameObject _new;
	private GenericCallback<string> _callback;

	private void Awake()
	{
		_button = GetComponent<UIButton>();
		EventDelegate.Add(_button.onClick, _OnClick);
		_name = transform.Find("Label").GetComponent<UILabel>();
		_sprite = transform.Find("Sprite").GetComponent<UISprite>();
		_icon = transform.Find("Icon").GetComponent<UISprite>();
		_info = transform.Find("Info").gameObject;
		_desc = _info.transform.Find("Desc").GetComponent<UILabel>();

		UILabel lockedLabel = transform.Find("Locked").GetComponent<UILabel>();
		lockedLabel.text = "Locked";
		_locked = lockedLabel.gameObject;
		UILabel newLabel = transform.Find("New").GetComponent<UILabel>();
		newLabel.text = "New!";
		_new = newLabel.gameObject;

		_info.SetActive(false);
		_locked.SetActive(false);
		_new.SetActive(false);
	}

	/// <summary>
	/// Clears the locked and new markers; the map sets them again after this where they apply.
	/// </summary>
	public void UpdateInformation(string name, string desc, string sprite, string category, GenericCallback<string> callback)
	{
		_name.text = name;
		_desc.text = desc;
		_sprite.spriteName = sprite;
		_icon.spriteName = category;
		_callback = callback;
		SetLocked(false);
		SetNew(false);
	}

	public void SetLocked(bool b)
	{
		_locked.SetActive(b);
	}

	public void SetNew(bool b)
	{
		_new.SetActive(b);
	}

	public void Close()
	{
		_info.SetActive(false);
	}

	private void _OnClick()
	{
		if (_callback != null)
		{
			_callback(gameObject.name);
		}
	}

	private void OnHover(bool isOver)
	{
		_info.SetActive(isOver);
	}
}
