using System;
using UnityEngine;

/// <summary>
/// A cell of the shop's fixture grid. It holds the fixture standing on it, tells the world when a
/// fixture is dragged over or out of it, and is tinted while one is dragged: green where the
/// fixture may go, blue or red under it, white otherwise.
/// </summary>
public class GridObject : SquareGridItem
{
	private int _col;
	private int _row;
	private Action<int, int> _onDragOver;
	private Action<int, int> _onDragOut;
	private ShelfObject _item;
	private BoxCollider _collider;
	private GameObject _aura;

	public override void _OnAwake()
	{
		base._OnAwake();
		_collider = GetComponent<BoxCollider>();
		_collider.size = new Vector3(20, 20, 1);
		_aura = transform.Find("Aura").gameObject;
		_aura.GetComponent<UISprite>().spriteName = "aura00";
		_aura.SetActive(false);
	}

	public void Initialize(int col, int row, Action<int, int> dragOver, Action<int, int> dragOut)
	{
		_col = col;
		_row = row;
		_onDragOver = dragOver;
		_onDragOut = dragOut;
		gameObject.name = string.Format("Cell{0}_{1}", col, row);
		_sprite.spriteName = "grid00";
		Reset();
	}

	public PointInt GetCoords()
	{
		return new PointInt(_col, _row);
	}

	public override void _OnDragOver(GameObject draggedObject)
	{
		if (_onDragOver != null)
			_onDragOver(_col, _row);
	}

	public override void _OnDragOut(GameObject draggedObject)
	{
		if (_onDragOut != null)
			_onDragOut(_col, _row);
	}

	/// <summary>
	/// Refuses a cell held by another fixture unless overwrite is set.
	/// </summary>
	public bool PutItem(ShelfObject item, bool overwrite)
	{
		if (_item != null && _item != item && !overwrite)
			return false;
		_item = item;
		return true;
	}

	public void RemoveItem()
	{
		_item = null;
	}

	public bool IsEmpty()
	{
		return _item == null;
	}

	public bool IsSelf(ShelfObject item)
	{
		return _item != null && _item == item;
	}

	public ShelfObject GetItemData()
	{
		return _item;
	}

	/// <summary>
	/// Whether the fixture could stand with its corner on this cell: its whole footprint inside
	/// the grid, on allowed rows, and on cells that are free or its own.
	/// </summary>
	public bool IsGridAllowed(ShelfObject item)
	{
		if (item == null)
			return false;
		FixtureData data = DataGlobals.Instance.GetFixtureById(item.GetNonUniqueId());
		for (int c = 0; c < data.cols; c++)
		{
			for (int r = 0; r < data.rows; r++)
			{
				GridObject cell = GuiGlobals.Instance.GetGridObject(_col + c, _row + r);
				if (cell == null || !data.IsGridRowAllowed(_row + r) || (!cell.IsEmpty() && !cell.IsSelf(item)))
					return false;
			}
		}
		return true;
	}

	public void Reset()
	{
		SetColor(Color.white);
	}

	public void ShowAura(bool b)
	{
		_aura.SetActive(b);
	}

	public void EnableCollider(bool b)
	{
		_collider.enabled = b;
	}
}
