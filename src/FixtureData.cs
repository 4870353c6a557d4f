using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A fixture that can be built in the shop: its footprint on the grid, the skills it gives, the
/// skills each level above the first adds, and the reach of its aura.
/// </summary>
public class FixtureData : BaseItemData
{
	public int cols;
	public int rows;

	private List<string> _effects;
	private List<string> _upgrades;
	private List<int> _allowedRows;
	private bool _hasAura;
	private int _reach;

	public FixtureData(string category, string sprite, string name, string desc, int cost, string unlock,
		int cols, int rows, List<string> effects, List<string> upgrades, List<int> allowedRows, bool hasAura, int reach)
		: base(category, sprite, name, desc, cost, unlock)
	{
		this.cols = cols;
		this.rows = rows;
		_effects = effects;
		_upgrades = upgrades;
		_allowedRows = allowedRows;
		_hasAura = hasAura;
		_reach = reach;
	}

	/// <summary>
	/// Skill ids the fixture gives as soon as it is built.
	/// </summary>
	public List<string> GetEffects()
	{
		return _effects;
	}

	/// <summary>
	/// Skill ids added by each upgrade; entry i comes with level i + 2.
	/// </summary>
	public List<string> GetUpgrades()
	{
		return _upgrades;
	}

	/// <summary>
	/// With no row list every row is allowed.
	/// </summary>
	public bool IsGridRowAllowed(int row)
	{
		return _allowedRows.Count == 0 || _allowedRows.Contains(row);
	}

	public bool HasAura()
	{
		return _hasAura;
	}

	/// <summary>
	/// The aura reaches the same number of cells in every direction.
	/// </summary>
	public int GetReachFromDirection(Constants.Direction direction)
	{
		return _reach;
	}
}
