using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A place on the world map: a shop town ("shop"), a dungeon area ("dungeon" or "cave") or the
/// park ("park"). GetCost is the storefront price.
/// </summary>
public class WorldData : BaseItemData
{
	/// <summary>
	/// World whose unlock must be done before this one shows as locked on the map; null hides it.
	/// </summary>
	public string prerequisite;
	/// <summary>
	/// Quest done by buying the storefront (or that opens the park); None when there is none.
	/// </summary>
	public Constants.UnlockId shop_unlock;
	public string background_dungeon;
	public string background_ground;
	public string background_sky;

	private List<string> _dungeons;
	private List<string> _otherShops;
	private List<string> _customers;

	public WorldData(string category, string sprite, string name, string desc, int cost, string unlock,
		string prerequisite, Constants.UnlockId shopUnlock, string backgroundDungeon, string backgroundGround, string backgroundSky,
		List<string> dungeons, List<string> otherShops, List<string> customers)
		: base(category, sprite, name, desc, cost, unlock)
	{
		this.prerequisite = prerequisite;
		shop_unlock = shopUnlock;
		background_dungeon = backgroundDungeon;
		background_ground = backgroundGround;
		background_sky = backgroundSky;
		_dungeons = dungeons;
		_otherShops = otherShops;
		_customers = customers;
	}

	public List<string> GetDungeons()
	{
		return _dungeons;
	}

	/// <summary>
	/// Dungeon ids of the side shops (such as the farm) built beside the player's shop.
	/// </summary>
	public List<string> GetOtherShops()
	{
		return _otherShops;
	}

	/// <summary>
	/// Character ids of the customers this world brings.
	/// </summary>
	public List<string> GetAllCustomers()
	{
		return _customers;
	}
}
