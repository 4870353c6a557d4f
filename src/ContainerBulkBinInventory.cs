/*
 * Each change rebuilds both grids through _Refresh, so the lists show the counts PlayerGlobals
 * holds. One input window serves two flows, a count to move into the bin and a sell percent. Its
 * callback is set again before each open, so whichever flow opened it last receives the answer.
 * The percent is never set directly: each path passes SetBinSellPercentBy a change. For example,
 * typing 70 while the share is 0.5 passes 0.2.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fills the bulk bin from storage: a stored entry asks how many move into the bin (the input
/// window), a bin entry how many go back (the simple window, all by default). The adjust pane sets
/// the share of an item's price that the bin sells it for, by tens or typed as a percent.
/// </summary>
public class ContainerBulkBinInventory : BaseWindow
{
	public GameObject SellableItem;

	private UIGrid _storageGrid;
	private UIGrid _binGrid;
	private GameObject _adjustPane;
	private UILabel _percentLabel;
	private SimpleInputWindow _input;
	private SimpleWindow _returnWindow;

	public override void _OnAwake()
	{
		_storageGrid = transform.Find("Panel_StorageScrollview/Grid").GetComponent<UIGrid>();
		_binGrid = transform.Find("Panel_BinScrollview/Grid").GetComponent<UIGrid>();
		_adjustPane = transform.Find("Adjust").gameObject;
		_percentLabel = _adjustPane.transform.Find("Percent").GetComponent<UILabel>();
		_AddButton("Adjust/LowerButton", "-10%", _OnLower);
		_AddButton("Adjust/RaiseButton", "+10%", _OnRaise);
		_AddButton("Adjust/SetButton", "Set %", _OnSetPercent);
		_AddButton("ReturnButton", "Return all", _OnReturnAll);
		_input = transform.Find("SimpleInputWindow").GetComponent<SimpleInputWindow>();
		_returnWindow = transform.Find("SimpleWindow").GetComponent<SimpleWindow>();
		// Set once here, since only bin entries open this window.
		_returnWindow.SetBackCallback(_OnReturnCount);
		base._OnAwake();
	}

	public override void _OnOpen()
	{
		base._OnOpen();
		// The pane starts hidden on every open, and its label is refreshed either way.
		ShowAdjust(false);
		_Refresh();
	}

	public void ShowAdjust(bool b)
	{
		_adjustPane.SetActive(b);
		// The share is a fraction, so 0.35 reads as 35%.
		_percentLabel.text = string.Format("Bin items sell for {0}% of their price", Mathf.RoundToInt(PlayerGlobals.Instance.GetBinSellPercent() * 100));
	}

	private void _Refresh()
	{
		HelperGlobals.Instance.DestroyAllChildren(_storageGrid.transform);
		HelperGlobals.Instance.DestroyAllChildren(_binGrid.transform);
		foreach (string id in PlayerGlobals.Instance.GetStoredItems())
		{
			_AddItem(_storageGrid, id, _OnStoredClick);
		}
		foreach (KeyValuePair<string, int> pair in PlayerGlobals.Instance.GetBulkBinItems())
		{
			// Storage entries come one per stored id; bin entries also show how many the bin
			// holds.
			_AddItem(_binGrid, pair.Key, _OnBinClick).SetBinQty();
		}
		_storageGrid.Reposition();
		_binGrid.Reposition();
	}

	private ButtonObjectSellableItem _AddItem(UIGrid grid, string id, CustomCallbackStringIntFloat onClick)
	{
		EquipmentData data = DataGlobals.Instance.GetEquipmentById(id);
		GameObject child = NGUITools.AddChild(grid.gameObject, SellableItem);
		child.name = id;
		ButtonObjectSellableItem item = child.GetComponent<ButtonObjectSellableItem>();
		// The price shown is the item's base cost, not what the bin sells it for.
		item.Initialize(id, data.name, 0f, data.GetCost().ToString(), data.sprite, Constants.RewardCategory.Equipment, onClick);
		return item;
	}

	private void _OnStoredClick(string id, int level, float dur)
	{
		// The callback must be set before opening, because the percent flow shares this window.
		_input.SetBackCallback(_OnQuantity);
		_input.SetSource(id);
		_input.Open();
	}

	private void _OnQuantity(string id, int n)
	{
		PlayerGlobals.Instance.AddBinItems(id, n);
		_Refresh();
	}

	private void _OnBinClick(string id, int level, float dur)
	{
		_returnWindow.SetItemAndSource(id, "bin");
		_returnWindow.Open();
		// The count is written after Open, so it shows the bin's full quantity as the default.
		_returnWindow.transform.Find("Label").GetComponent<UILabel>().text = PlayerGlobals.Instance.GetBulkBinItemQuantity(id).ToString();
	}

	/// <summary>
	/// Moves the typed count (at most what the bin holds) back to storage.
	/// </summary>
	private void _OnReturnCount(string text, string id, string source)
	{
		int n;
		// Text that isn't a number, a count of zero or less, or an item no longer in the bin moves
		// nothing; the grids are still rebuilt. If the bin holds 5 and 8 is typed, 5 move.
		if (int.TryParse(text, out n) && n > 0 && PlayerGlobals.Instance.DoesBinItemStillExist(id))
		{
			n = Mathf.Min(n, PlayerGlobals.Instance.GetBulkBinItemQuantity(id));
			// The count leaves the bin before it is added back to storage.
			PlayerGlobals.Instance.RemoveBinItems(id, n);
			PlayerGlobals.Instance.AddItemToStorage(id, n);
		}
		_Refresh();
	}

	private void _OnReturnAll()
	{
		PlayerGlobals.Instance.ReturnAllBinItems();
		_Refresh();
	}

	private void _OnSetPercent()
	{
		_input.SetBackCallback(_OnPercent);
		_input.Open();
		_input.SetInputValue(Mathf.RoundToInt(PlayerGlobals.Instance.GetBinSellPercent() * 100) + " %");
	}

	private void _OnPercent(string id, int percent)
	{
		// Typed as a whole percent, it is turned into a fraction and then into a change from the
		// current share.
		PlayerGlobals.Instance.SetBinSellPercentBy(percent / 100f - PlayerGlobals.Instance.GetBinSellPercent());
		ShowAdjust(true);
	}

	private void _OnLower()
	{
		// A step of 0.1 moves the share by ten percentage points.
		PlayerGlobals.Instance.SetBinSellPercentBy(-0.1f);
		ShowAdjust(true);
	}

	private void _OnRaise()
	{
		PlayerGlobals.Instance.SetBinSellPercentBy(0.1f);
		ShowAdjust(true);
	}
}
