using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A shop decoration or an outfit. Points holds the score it gives to each decoration style and,
/// for outfits, its "attack", "defense", "charm" and "gold" bonuses; Effects are skill ids it gives.
/// </summary>
public class DecorationData : BaseItemData
{
	public Constants.DecorationCategory Type;
	public List<string> Effects;
	public Dictionary<string, int> Points;

	private bool _hideHair;

	public DecorationData(string category, string sprite, string name, string desc, int cost, string unlock,
		Constants.DecorationCategory type, List<string> effects, Dictionary<string, int> points, bool hideHair)
		: base(category, sprite, name, desc, cost, unlock)
	{
		Type = type;
		Effects = effects;
		Points = points;
		_hideHair = hideHair;
	}

	public bool HideHair()
	{
		return _hideHair;
	}

	public int GetAttackPoints()
	{
		return _GetPoints("attack");
	}

	public int GetDefensePoints()
	{
		return _GetPoints("defense");
	}

	public int GetCharmPoints()
	{
		return _GetPoints("charm");
	}

	public int GetGoldPoints()
	{
		return _GetPoints("gold");
	}

	private int _GetPoints(string key)
	{
		int value;
		return Points.TryGetValue(key, out value) ? value : 0;
	}
}
