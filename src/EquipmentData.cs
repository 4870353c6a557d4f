using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An item: something to sell, wear, use in a dungeon, craft with or plant. Seeds also say how
/// they grow and what they turn into.
/// </summary>
public class EquipmentData : BaseItemData
{
	public string secondary_category;
	/// <summary>
	/// Id of the ConsumePower the item gives when used, or null.
	/// </summary>
	public string consume_type;
	public Constants.PieceType puzzle_category;
	public int rarity;

	private Dictionary<string, int> _augments;
	private int _daysGrowth;
	private string _growthResultId;
	private string _growthInfo;
	private int _yield;
	private int _backPercent;
	private bool _tolerateUnwatered;

	public EquipmentData(string category, string sprite, string name, string desc, int cost, string unlock,
		string secondaryCategory, string consumeType, Constants.PieceType puzzleCategory, int rarity, Dictionary<string, int> augments,
		int daysGrowth, string growthResultId, string growthInfo, int yield, int backPercent, bool tolerateUnwatered)
		: base(category, sprite, name, desc, cost, unlock)
	{
		this.secondary_category = secondaryCategory;
		this.consume_type = consumeType;
		this.puzzle_category = puzzleCategory;
		this.rarity = rarity;
		_augments = augments;
		_daysGrowth = daysGrowth;
		_growthResultId = growthResultId;
		_growthInfo = growthInfo;
		_yield = yield;
		_backPercent = backPercent;
		_tolerateUnwatered = tolerateUnwatered;
	}

	/// <summary>
	/// Stat bonuses by name ("attack", "defense", "gold", "charm").
	/// </summary>
	public Dictionary<string, int> GetAugments()
	{
		return _augments;
	}

	public int GetSpecificAugmentValue(string stat)
	{
		int value;
		return _augments.TryGetValue(stat, out value) ? value : 0;
	}

	public int GetDaysGrowth()
	{
		return _daysGrowth;
	}

	/// <summary>
	/// The item a planted seed grows into.
	/// </summary>
	public string GetGrowthResultId()
	{
		return _growthResultId;
	}

	/// <summary>
	/// The item a harvest may give back besides the crop; null gives back the seed itself.
	/// </summary>
	public string GetGrowthInfo()
	{
		return _growthInfo;
	}

	/// <summary>
	/// How many crops n plots of this seed give.
	/// </summary>
	public int GetYield(int n)
	{
		return _yield * n;
	}

	/// <summary>
	/// Percent chance that a harvest also gives seeds back.
	/// </summary>
	public int GetBackPercent()
	{
		return _backPercent;
	}

	public bool DidTolerateUnwatered()
	{
		return _tolerateUnwatered;
	}
}
