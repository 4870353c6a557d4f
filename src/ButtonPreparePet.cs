using UnityEngine;

/// <summary>
/// A companion slot on the dungeon prepare screen. A click on the slot calls the add callback to
/// pick a pet; its Remove button, shown while a pet is in the slot, calls the remove callback.
/// </summary>
public class ButtonPreparePet : ButtonRecipe
{
	private UIButton _removeButton;
	private GenericCallback<ButtonPreparePet> _addCallback;
	private GenericCallback<ButtonPreparePet> _removeCallback;

	protected override void Awake()
	{
		if (_removeButton != null)
		{
			return;
		}
		base.Awake();
		_removeButton = transform.Find("RemoveButton").GetComponent<UIButton>();
		_removeButton.transform.Find("Label").GetComponent<UILabel>().text = "Remove";
		EventDelegate.Add(_removeButton.onClick, _OnRemoveClick);
		_removeButton.gameObject.SetActive(false);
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
	public override void SetText(string id, string name, string sprite, string desc)
	{
		base.SetText(id, name, sprite, desc);
		_removeButton.gameObject.SetActive(id != null);
	}

	protected override void _OnClick()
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
