/*
 * Lists stored items and routes a pick according to what the opener set beforehand. Openers call
 * SetSenderAndPosition, SetCallback, SetCategory or EnableButtons before the window opens. _OnOpen
 * reads that state to choose the title and filter entries through _IsListed. _OnItemClick checks
 * the same state in a fixed order: callback, then browsing flag, then shelf sender, then category
 * and special. _OnClose restores the sender, callback, flags, special and seed position to their
 * defaults.
 */
using UnityEngine;

/// <summary>
/// The stored items, as sellable entries with their counts. What a pick does depends on how the
/// menu was opened: onto a shelf spot (SetSenderAndPosition), to a callback (SetCallback), a seed
/// into a plot, a weapon, armour, buff, belt or training item (SetCategory), or nothing when only
/// browsing (EnableButtons(false)). Closing forgets all of it, so each opener sets only its own.
/// </summary>
public class ContainerSelectItemMenu : BaseWindow
{
	public GameObject SellableItem;

	private UIGrid _grid;
	private UILabel _title;
	private UILabel _info;

	private ShelfObject _sender;
	private PointInt _clickPos;
	private GenericCallback<string> _callback;
	/// <summary>
	/// Only a callback bypasses this flag, because _OnItemClick checks the callback first.
	/// </summary>
	private bool _buttonsEnabled = true;
	/// <summary>
	/// Without a category, _IsListed lists every item, and a click with no sender does nothing.
	/// </summary>
	private bool _hasCategory = false;
	/// <summary>
	/// This is not reset on close, but it is read only after SetCategory has set it and
	/// _hasCategory is true.
	/// </summary>
	private Constants.SellablesCategory _category;
	private Constants.SpecialCategory _special = Constants.SpecialCategory.None;
	/// <summary>
	/// The value -1 means no plot, and it is passed to PlantSeed unchanged.
	/// </summary>
	private int _seedPos = -1;

	public override void _OnAwake()
	{
		_grid = transform.Find("Panel_ItemScrollview/Grid").GetComponent<UIGrid>();
		_title = transform.Find("Title").GetComponent<UILabel>();
		_info = transform.Find("Info").GetComponent<UILabel>();
		base._OnAwake();
	}

	public void SetSenderAndPosition(ShelfObject sender, PointInt clickPos)
	{
		_sender = sender;
		_clickPos = clickPos;
	}

	public void SetCallback(GenericCallback<string> callback)
	{
		_callback = callback;
	}

	public void SetCategory(Constants.SellablesCategory cat, Constants.SpecialCategory special, int seedPos)
	{
		_hasCategory = true;
		_category = cat;
		_special = special;
		_seedPos = seedPos;
	}

	/// <summary>
	/// False lists the items for browsing only; a pick then does nothing.
	/// </summary>
	public void EnableButtons(bool b)
	{
		_buttonsEnabled = b;
	}

	public void EnableCancelButtonOnly()
	{
		_backButton.transform.Find("Label").GetComponent<UILabel>().text = "Cancel";
	}

	public void EnableBackOnly()
	{
		_backButton.transform.Find("Label").GetComponent<UILabel>().text = "Back";
	}

	public override void _OnOpen()
	{
		base._OnOpen();
		// The list is rebuilt on every opening, so old entries are removed first.
		HelperGlobals.Instance.DestroyAllChildren(_grid.transform);
		_info.text = string.Empty;
		// The sender wins over a seed category when choosing the title.
		if (_sender != null)
		{
			_title.text = "Pick an item to display";
		}
		else if (_special == Constants.SpecialCategory.Seed)
		{
			_title.text = "Pick a seed to plant";
		}
		else
		{
			// The title is "Your storage" only when picks are off and no callback is set.
			_title.text = (_buttonsEnabled || _callback != null) ? "Pick an item" : "Your storage";
		}

		// Ids with no equipment data are skipped.
		foreach (string id in PlayerGlobals.Instance.GetStoredItems())
		{
			EquipmentData data = DataGlobals.Instance.GetEquipmentById(id);
			if (data == null || !_IsListed(data))
			{
				continue;
			}
			GameObject child = NGUITools.AddChild(_grid.gameObject, SellableItem);
			child.name = id;
			// _OnItemClick ignores the level and durability it receives.
			child.GetComponent<ButtonObjectSellableItem>().Initialize(id, data.name, 0f, data.GetCost().ToString(), data.sprite, Constants.RewardCategory.Equipment, _OnItemClick);
		}
		_grid.Reposition();
	}

	private bool _IsListed(EquipmentData data)
	{
		if (!_hasCategory)
		{
			return true;
		}
		if (data.category != Constants.GetSellableTypestring(_category))
		{
			return false;
		}
		if (_special == Constants.SpecialCategory.Seed)
		{
			return data.secondary_category == "seed";
		}
		// buffs and belt items are used in battle through their consume power
		if (_special == Constants.SpecialCategory.Buff || (_category == Constants.SellablesCategory.Other && GuiGlobals.Instance.GetMode() != Constants.MenuButton.Training))
		{
			// For example, an Other item with no consume type is hidden outside Training mode but
			// listed in it.
			return data.consume_type != null;
		}
		return true;
	}

	/// <summary>
	/// This acts only when hovering starts; UpdateEquipmentEffects fills _info first.
	/// </summary>
	public void OnHoverSelect(string id, bool b)
	{
		EquipmentData data = DataGlobals.Instance.GetEquipmentById(id);
		if (!b || data == null)
		{
			return;
		}
		HelperGlobals.Instance.UpdateEquipmentEffects(_info, data);
		// The effects text from UpdateEquipmentEffects ends up after the name, count and
		// description.
		_info.text = string.Format("[FFCF34]{0}[-] x{1}\n{2}\n{3}", data.name, PlayerGlobals.Instance.GetStoredItemAmount(id), data.desc, _info.text);
	}

	private void _OnItemClick(string id, int level, float dur)
	{
		if (_callback != null)
		{
			// The callback is kept in a local before hiding, so it still runs if hiding clears the
			// field.
			GenericCallback<string> callback = _callback;
			GuiGlobals.Instance.HideSellablesMenu();
			callback(id);
			return;
		}
		if (!_buttonsEnabled)
		{
			return;
		}
		if (_sender != null)
		{
			// The shelf sender takes precedence over any category.
			_sender.AddItem(id, _clickPos);
		}
		else if (!_hasCategory)
		{
			return;
		}
		else if (_special == Constants.SpecialCategory.Seed)
		{
			if (GuiGlobals.Instance.PlantSeed(id, _seedPos))
			{
				// The seed leaves storage only if PlantSeed succeeds.
				PlayerGlobals.Instance.RemoveItemFromStorage(id, 1);
			}
		}
		else if (_special == Constants.SpecialCategory.Buff)
		{
			PlayerGlobals.Instance.SetDungeonItem(id);
		}
		else if (_category == Constants.SellablesCategory.Weapon)
		{
			PlayerGlobals.Instance.SetSelfWeapon(id);
			GuiGlobals.Instance.RefreshEquipment(_category, GuiGlobals.Instance.GetMode());
		}
		else if (_category == Constants.SellablesCategory.Armor)
		{
			PlayerGlobals.Instance.SetSelfArmor(id);
			GuiGlobals.Instance.RefreshEquipment(_category, GuiGlobals.Instance.GetMode());
		}
		else if (GuiGlobals.Instance.GetMode() == Constants.MenuButton.Training)
		{
			// the training menu hides this menu itself
			GuiGlobals.Instance.SetTrainingItem(id, 1);
			// Returning here skips the shared hide below.
			return;
		}
		else
		{
			// This is any other category outside Training, such as a belt item.
			PlayerGlobals.Instance.AddItemBrought(id, 1);
		}
		GuiGlobals.Instance.HideSellablesMenu();
	}

	public override void _OnClose()
	{
		_sender = null;
		_callback = null;
		_buttonsEnabled = true;
		_hasCategory = false;
		_special = Constants.SpecialCategory.None;
		_seedPos = -1;
		// Restores the label, so a Cancel label lasts for one opening only.
		EnableBackOnly();
		base._OnClose();
	}
}
