using UnityEngine;

/// <summary>
/// A reward: what kind it is, the id of what is given (an item, fixture, recipe, outfit, bag or
/// world) and how much.
/// </summary>
public class RewardData
{
	private string _id;
	private Constants.RewardCategory _category;
	private int _amount;
	private string _name;
	private string _sprite;

	public RewardData(string id, Constants.RewardCategory category, int amount, string name, string sprite)
	{
		_id = id;
		_category = category;
		_amount = amount;
		_name = name;
		_sprite = sprite;
	}

	public string GetId()
	{
		return _id;
	}

	public Constants.RewardCategory GetCategory()
	{
		return _category;
	}

	public int GetAmount()
	{
		return _amount;
	}

	public string GetName()
	{
		return _name;
	}

	public string GetSprite()
	{
		return _sprite;
	}
}
