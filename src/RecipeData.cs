using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A crafting recipe: a base item plus ingredients (item id to quantity) and a gold cost give the
/// result item.
/// </summary>
public class RecipeData : BaseItemData
{
	public string base_item;

	private Dictionary<string, int> _ingredients;
	private string _resultId;

	public RecipeData(string category, string sprite, string name, string desc, int cost, string unlock,
		string baseItem, Dictionary<string, int> ingredients, string resultId)
		: base(category, sprite, name, desc, cost, unlock)
	{
		base_item = baseItem;
		_ingredients = ingredients;
		_resultId = resultId;
	}

	public Dictionary<string, int> GetIngredientTable()
	{
		return _ingredients;
	}

	public string GetResultEquipmentId()
	{
		return _resultId;
	}
}
