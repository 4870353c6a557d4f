using System.Collections.Generic;

/// <summary>
/// A fixture as it is saved: its id, level, grid cell, state, boosts and the items on it.
/// </summary>
public class ShelfStruct
{
	public string shelfId;
	public int shelfLevel;
	public int shelfGridLocX;
	public int shelfGridLocY;
	public bool isMovable;
	public float durability;
	public bool isInStorage;
	public List<BoostStruct> shelfBoosts;
	public List<ShelfItemStruct> shelfItems;
}
