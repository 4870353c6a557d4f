using UnityEngine;

/// <summary>
/// A pet that can join an expedition; power names what it does in battle.
/// </summary>
public class PetData : BaseItemData
{
	public string power;

	public PetData(string category, string sprite, string name, string desc, int cost, string unlock, string power)
		: base(category, sprite, name, desc, cost, unlock)
	{
		this.power = power;
	}
}
