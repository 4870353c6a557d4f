using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A skill (a buff from a fixture, decoration or manager). Its category says what it changes and
/// its variables by how much, e.g. "percent_rate" 10.
/// </summary>
public class SkillData : BaseItemData
{
	/// <summary>
	/// Seconds a timed skill lasts.
	/// </summary>
	public float Duration;

	private Dictionary<string, int> _variables;

	public SkillData(string category, string sprite, string name, string desc, int cost, string unlock, float duration, Dictionary<string, int> variables)
		: base(category, sprite, name, desc, cost, unlock)
	{
		Duration = duration;
		_variables = variables;
	}

	/// <summary>
	/// The variable names, in data order.
	/// </summary>
	public List<string> GetVariables()
	{
		return new List<string>(_variables.Keys);
	}

	public Dictionary<string, int> GetVariablePairs()
	{
		return _variables;
	}
}
