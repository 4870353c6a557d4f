using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fixture standing on the shop grid. It covers cols x rows cells from its grid point, has one
/// item slot a cell (movable fixtures only; the register has none), wears while the shop sells
/// (a cleaning restores it), and, while it is the fixture being built, follows a drag and snaps to
/// the cell it is released on.
/// </summary>
public class ShelfObject : MonoBehaviour
{
	private const float WEAR_PER_SECOND = 0.5f;
	private static int _count;

	private string _id;
	private int _level = 1;
	private float _durability = 100f;
	private bool _isMovable;
	private bool _isInStorage;
	private PointInt _gridPoint;
	private GenericCallback<ShelfObject> _onInit;
	private VoidCallback _onRelease;
	private List<ShelfItemObject> _slots = new List<ShelfItemObject>();
	private List<BoostStruct> _boosts = new List<BoostStruct>();

	private tk2dSprite _sprite;
	private GameObject _border;
	private GridObject _dragCell;

	void Awake()
	{
		_sprite = transform.Find("Sprite").GetComponent<tk2dSprite>();
		_border = transform.Find("Border").gameObject;
		_border.GetComponent<tk2dSlicedSprite>().SetSprite("border00");
		_border.SetActive(false);
		GetComponent<SquareGridItemDraggable>().SetDragCallback(this._OnDrag);
	}

	void Update()
	{
		if (!_isMovable || _isInStorage || GuiGlobals.Instance.IsPaused())
			return;
		_durability = Mathf.Max(0f, _durability - WEAR_PER_SECOND * PlayerGlobals.Instance.GetPercentDecayDecrease() * Time.deltaTime);
	}

	public void Initialize(string id, GenericCallback<ShelfObject> init, VoidCallback release, PointInt loc, float durability, bool movable)
	{
		_id = id;
		_onInit = init;
		_onRelease = release;
		_gridPoint = loc;
		_durability = durability;
		_isMovable = movable;
		gameObject.name = string.Format("{0}_{1}", id, _count++);

		FixtureData data = DataGlobals.Instance.GetFixtureById(id);
		_sprite.SetSprite(data.sprite);
		BoxCollider box = GetComponent<BoxCollider>();
		box.size = new Vector3(data.cols * 20, data.rows * 20, 1);
		box.center = new Vector3(data.cols * 10 - 10, data.rows * 10 - 10, 0);
		_border.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(data.cols * 20, data.rows * 20);
		if (!movable)
			return;
		for (int c = 0; c < data.cols; c++)
		{
			for (int r = 0; r < data.rows; r++)
			{
				ShelfItemObject slot = transform.Find(string.Format("Slot{0}_{1}", c, r)).GetComponent<ShelfItemObject>();
				slot.Initialize(this, new PointInt(c, r));
				slot.transform.localPosition = new Vector3(c * 20, r * 20 + 8, -0.01f);
				_slots.Add(slot);
			}
		}
	}

	public string GetNonUniqueId()
	{
		return _id;
	}

	public int GetLevel()
	{
		return _level;
	}

	public void SetLevel(int level)
	{
		_level = level;
	}

	public float GetDurability()
	{
		return _durability;
	}

	/// <summary>
	/// Cleans the fixture, undoing its wear.
	/// </summary>
	public void UpdateDurability()
	{
		_durability = 100f;
		GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.Polish, transform);
		GuiGlobals.Instance.ShowAnimatedText("Cleaned!", HelperGlobals.Instance.GetLocalShopWorldToScreen(transform));
	}

	public bool IsMovable()
	{
		return _isMovable;
	}

	public bool IsInStorage()
	{
		return _isInStorage;
	}

	public void PutInStorage(bool b)
	{
		_isInStorage = b;
	}

	public void SetGridPoint(PointInt p)
	{
		_gridPoint = p;
	}

	public int GetLocationX()
	{
		return _gridPoint.x;
	}

	public int GetLocationY()
	{
		return _gridPoint.y;
	}

	public List<BoostStruct> GetShelfBoosts()
	{
		return _boosts;
	}

	/// <summary>
	/// The filled slots by their position on the fixture.
	/// </summary>
	public Dictionary<PointInt, ShelfItemObject> GetSellables()
	{
		Dictionary<PointInt, ShelfItemObject> items = new Dictionary<PointInt, ShelfItemObject>();
		foreach (ShelfItemObject slot in _slots)
		{
			if (slot.GetItemId() != null)
				items.Add(slot.GetPosition(), slot);
		}
		return items;
	}

	public int GetNumberItems()
	{
		return GetSellables().Count;
	}

	/// <summary>
	/// Puts back an item saved on this fixture; storage is not touched.
	/// </summary>
	public bool AddFromLoad(string itemId, PointInt pos, float percent, float shine)
	{
		ShelfItemObject slot = _GetSlot(pos);
		if (slot == null || itemId == null)
			return false;
		slot.SetItem(itemId, percent, shine);
		return PlayerGlobals.Instance.AddLoadedItemToDisplay(slot);
	}

	/// <summary>
	/// Displays a stored item in the slot, sending what was there back to storage.
	/// </summary>
	public bool AddItem(string itemId, PointInt pos)
	{
		ShelfItemObject slot = _GetSlot(pos);
		if (slot == null)
			return false;
		if (slot.GetItemId() != null)
			PlayerGlobals.Instance.ReturnDisplayItemToStorage(slot);
		slot.SetItem(itemId, 1f, 0f);
		if (PlayerGlobals.Instance.AddStoredItemToDisplay(slot))
			return true;
		slot.DestroyItem();
		return false;
	}

	/// <summary>
	/// Sends the item in the slot back to storage.
	/// </summary>
	public void RemoveItem(PointInt pos)
	{
		ShelfItemObject slot = _GetSlot(pos);
		if (slot != null && slot.GetItemId() != null)
			PlayerGlobals.Instance.ReturnDisplayItemToStorage(slot);
	}

	public void ShowBorder(bool b)
	{
		_border.SetActive(b);
	}

	private ShelfItemObject _GetSlot(PointInt pos)
	{
		foreach (ShelfItemObject slot in _slots)
		{
			if (slot.GetPosition().x == pos.x && slot.GetPosition().y == pos.y)
				return slot;
		}
		return null;
	}

	private bool _IsBeingBuilt()
	{
		return _isMovable && GuiGlobals.Instance.GetCurrentBuildFixture() == this;
	}

	/// <summary>
	/// Pressing the fixture being built takes hold of it; letting go after a drag places it.
	/// </summary>
	private void OnPress(bool isPressed)
	{
		if (!_IsBeingBuilt())
			return;
		if (isPressed)
		{
			if (_onInit != null)
				_onInit(this);
		}
		else if (_dragCell != null)
		{
			_dragCell = null;
			if (_onRelease != null)
				_onRelease();
		}
	}

	/// <summary>
	/// The fixture follows the pointer in the shop's own view (the drag reports it in the UI's),
	/// and the grid cell nearest to it is the one dragged over.
	/// </summary>
	private void _OnDrag(Vector3 uiPos)
	{
		if (!_IsBeingBuilt())
			return;
		Vector3 pos = HelperGlobals.Instance.GetCurrent2DWorldPos();
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
		GridObject nearest = null;
		float best = float.MaxValue;
		for (int c = 0; c < GuiGlobals.Instance.ReturnShopWidthGridSize(); c++)
		{
			for (int r = 0; r < GuiGlobals.Instance.ReturnShopLengthGridSize(); r++)
			{
				GridObject cell = GuiGlobals.Instance.GetGridObject(c, r);
				Vector3 d = cell.transform.position - pos;
				if (d.x * d.x + d.y * d.y < best)
				{
					best = d.x * d.x + d.y * d.y;
					nearest = cell;
				}
			}
		}
		if (nearest == _dragCell)
			return;
		if (_dragCell != null)
			_dragCell._OnDragOut(gameObject);
		_dragCell = nearest;
		nearest._OnDragOver(gameObject);
	}

	/// <summary>
	/// In setup, a click on the fixture itself opens its menu (right click) or cleans it.
	/// </summary>
	private void OnClick()
	{
		if (GuiGlobals.Instance.IsSetupMode() && !GuiGlobals.Instance.HasFocusBuilding())
			GuiGlobals.Instance.ShowFurnishMenu(this, null, _gridPoint);
	}
}
