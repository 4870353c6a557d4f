using System.Collections.Generic;

/// <summary>
/// An item on a saved fixture: its id, slot on the fixture, price percent, shine and boosts.
/// </summary>
public class ShelfItemStruct
{
	public string itemId;
	public int shelfItemLocX;
	public int shelfItemLocY;
	public float percentCost;
	public float percentShine;
	public List<BoostStruct> shelfBoosts;
}
