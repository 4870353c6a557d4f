using UnityEngine;

/// <summary>
/// A fixture's right-click choices in the setup phase: move it on the grid, put it in storage, or
/// sell it for half its price. Storing and selling need an empty fixture.
/// </summary>
public class ContainerRightClick : BaseWindow
{
	private const float SELL_REFUND = 0.5f;

	private ShelfObject _shelf;
	private ShelfItemObject _shelfItem;
	private PointInt _clickPos;
	private UILabel _title;

	public override void _OnAwake()
	{
		_title = transform.Find("Title").GetComponent<UILabel>();
		_AddButton("MoveButton", "Move", _OnMove);
		_AddButton("StoreButton", "Store", _OnStore);
		_AddButton("SellButton", "Sell", _OnSell);
		base._OnAwake();
		_backButton.transform.Find("Label").GetComponent<UILabel>().text = "Cancel";
	}

	public void SetShelf(ShelfObject shelf)
	{
		_shelf = shelf;
	}

	public void SetShelfItem(ShelfItemObject shelfItem)
	{
		_shelfItem = shelfItem;
	}

	public void SetClickPos(PointInt clickPos)
	{
		_clickPos = clickPos;
	}

	/// <summary>
	/// Fixtures change only in the setup phase, and the register never does.
	/// </summary>
	public override void _OnOpen()
	{
		base._OnOpen();
		if (_shelf == null || !_shelf.IsMovable() || !GuiGlobals.Instance.IsSetupMode())
		{
			Close();
			return;
		}
		FixtureData data = DataGlobals.Instance.GetFixtureById(_shelf.GetNonUniqueId());
		string item = (_shelfItem == null || _shelfItem.GetItemId() == null) ? "empty" : DataGlobals.Instance.GetEquipmentById(_shelfItem.GetItemId()).name;
		_title.text = string.Format("{0} Lv. {1} ({2})\nSells for {3}G", data.name, _shelf.GetLevel(), item, Mathf.RoundToInt(data.GetCost() * SELL_REFUND));
	}

	private void _OnMove()
	{
		Close();
		GuiGlobals.Instance.SetMode(Constants.MenuButton.Edit);
		GuiGlobals.Instance.FocusShelf(_shelf);
		GuiGlobals.Instance.ShowBuildOverlap(true);
	}

	private void _OnStore()
	{
		Close();
		GuiGlobals.Instance.FocusShelf(_shelf);
		GuiGlobals.Instance.AddShelfToStorage(true);
	}

	private void _OnSell()
	{
		Close();
		GuiGlobals.Instance.FocusShelf(_shelf);
		if (GuiGlobals.Instance.IsCurrentBuildingValid())
		{
			GuiGlobals.Instance.DestroyBuildingInProgress(true, SELL_REFUND);
		}
	}
}
