/*
 * Handles a click on a shelf slot and shows that slot's item and shelf with replace, remove,
 * adjust and upgrade actions. SetShelfAndItem is the entry point: it stores the shelf, item and
 * click position, then routes the click by case. A right click goes to the build right-click menu,
 * and an empty slot to a durability update. An item object with no item id goes to the sellables
 * menu; only a filled slot is shown in this panel, which is opened last. The action buttons work
 * on the stored shelf and item, and _OnClose clears both.
 */
using UnityEngine;
public class ContainerFurnishMenu : BaseWindow
{
    //state
    private ShelfObject _currentShelf;
    private ShelfItemObject _currentShelfItem;
    private PointInt _currentClickPos;

    //item display parts
    private tk2dSprite _spriteItem;
    private UILabel _labelItemName;
    private UIButton _replaceItemButton;
    private UIButton _removeItemButton;
    private UIButton _adjustItemButton;

    //table display parts
    private tk2dSprite _spriteTable;
    private UILabel _labelTableName, _labelTableDesc;
    private UIButton _upgradeTableButton;

    //pop ups
    private ContainerPopupAdjust _popupAdjust;

	public ContainerFurnishMenu ()
	{
		// empty
	}
	

    //=========================
    // Execution
    //=========================


    public override void _OnAwake()
    {
		//setup item display button
		Transform field = transform.Find("Item");
		_replaceItemButton = field.GetComponent<UIButton>();
		EventDelegate.Add(_replaceItemButton.onClick, this._OnClickReplace);
		_spriteItem = field.Find("Sprite").GetComponent<tk2dSprite>();
		_labelItemName = field.Find("Label").GetComponent<UILabel>();
	
    	_removeItemButton = transform.Find("RemoveButton").GetComponent<UIButton>();
		EventDelegate.Add(_removeItemButton.onClick, this._OnClickRemove);
		
        _adjustItemButton = transform.Find("AdjustButton").GetComponent<UIButton>();
        EventDelegate.Add(_adjustItemButton.onClick, this._OnClickAdjust);
		
		//setup table display parts
		_spriteTable = transform.Find("TableSprite").GetComponent<tk2dSprite>();
        _labelTableName = transform.Find("TableName").GetComponent<UILabel>();
        _labelTableDesc = _labelTableName.transform.Find("Desc").GetComponent<UILabel>();
        _upgradeTableButton = transform.Find("UpgradeButton").GetComponent<UIButton>();
        EventDelegate.Add(_upgradeTableButton.onClick, this._OnClickUpgrade);
		
		_popupAdjust = transform.Find("PopupAdjust").GetComponent<ContainerPopupAdjust>();
		
		base._OnAwake();
	}

    public void SetShelfAndItem(ShelfObject shelfObj, ShelfItemObject shelfItem, PointInt clickPos)
    {
        this._currentShelf = shelfObj;
        this._currentShelfItem = shelfItem;
        this._currentClickPos = clickPos;

        // A touch id of -2 is NGUI's right mouse button. In that path the item labels are set to
        // the empty placeholder only when there is no item, and this window is not opened.
        if (UICamera.currentTouchID == -2)
        {
            if (_currentShelfItem == null)
            {
                this._labelItemName.text = "EMPTY (No Item Placed)";
                this._spriteItem.SetSprite("qmark00");
            }
            GuiGlobals.Instance.ShowBuildRightClick(this._currentShelf, this._currentShelfItem, clickPos);
            return;
        }

        if (_currentShelfItem == null)//shelf is empty
        {
			// The durability update needs the Unlock_Polish_Rag unlock and a mode other than
			// Contest.
			if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Polish_Rag) && GuiGlobals.Instance.GetMode() != Constants.MenuButton.Contest)
			{
            	_currentShelf.UpdateDurability();
			}
            return;
        }
		

		// An item object with no item id counts as a free slot and goes straight to the sellables
		// menu.
		if (_currentShelfItem.GetItemId() == null)
		{
			//can place items
			GuiGlobals.Instance.ShowSellablesMenu(this._currentShelf, this._currentClickPos);
			return;
		}


		//Setup show item
        EquipmentData itemData = DataGlobals.Instance.GetEquipmentById(_currentShelfItem.GetItemId());
		_labelItemName.text = string.Format("[FFCF34]{0}[-]\nCurrent Price: [99ffff]{1}[-]G", itemData.name, _currentShelfItem.GetCurrentPrice());
		_spriteItem.SetSprite(itemData.sprite);

		//setup show table
		FixtureData tableData = DataGlobals.Instance.GetFixtureById(_currentShelf.GetNonUniqueId());
		_labelTableName.text = string.Format("[FFCF34]{0}[-]", tableData.name);
		_labelTableDesc.text = string.Format("Level {0}", _currentShelf.GetLevel());
        _spriteTable.SetSprite(tableData.sprite);

        // Shifts the table sprite left by half its width and 70 units down. For example, an
        // extents.x of 40 places it at x -40.
        float halfWidth = _spriteTable.GetBounds().extents.x;
        _spriteTable.transform.localPosition = new Vector3((-1) * halfWidth, -70, 0);
		
		//show panel at end because _labelTableDesc update and bounds will be outdated
		this.Open();
    }

    protected void _OnClickRemove()
    {
        // Both references must be set; after _OnClose clears them, remove and replace do nothing.
        if (_currentShelf != null && _currentShelfItem != null)
        {
            _currentShelf.RemoveItem(this._currentClickPos);
            this.Close();
        }
    }

    protected void _OnClickReplace()
    {
        if (_currentShelf != null && _currentShelfItem != null)
        {
            GuiGlobals.Instance.ShowSellablesMenu(this._currentShelf, this._currentClickPos);
            this.Close();
        }
    }

    protected void _OnClickAdjust()
    {
        if (_currentShelfItem != null)
        {
            // The adjust popup opens on top of this panel, which stays open.
            _popupAdjust.Open(_currentShelfItem);
        }
    }

    protected void _OnClickUpgrade()
    {
        // The upgrade menu gets the stored shelf, and this panel closes.
        GuiGlobals.Instance.ShowUpgradeMenu(this._currentShelf);
        this.Close();
    }
	
	public override void _OnClose()
	{
		// The click position is not cleared; SetShelfAndItem overwrites it on the next call.
		this._currentShelf = null;
		this._currentShelfItem = null;
		base._OnClose();
	}
}
