using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// What an item does when used in a dungeon: each consume type with its value.
/// </summary>
public class ConsumePower
{
	public string name;
	public string desc;

	private Dictionary<Constants.ConsumeType, int> _augments;

	public ConsumePower(string name, string desc, Dictionary<Constants.ConsumeType, int> augments)
	{
		this.name = name;
		this.desc = desc;
		_augments = augments;
	}

	public Dictionary<Constants.ConsumeType, int> GetAugmentTable()
	{
		return _augments;
	}

	/// <summary>
	/// Value of the consume type with that name, any case ("attack" reads Attack); 0 when absent.
	/// </summary>
	public int ReturnAugmentValue(string type)
	{
		Constants.ConsumeType key;
		int value;
		return Enum.TryParse<Constants.ConsumeType>(type, true, out key) && _augments.TryGetValue(key, out value) ? value : 0;
	}
}
