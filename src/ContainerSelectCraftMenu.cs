using UnityEngine;

/// <summary>
/// The owned recipes, one craft entry each with its result, its price and whether it can be made
/// now. A pick goes to the callback and closes the menu.
/// </summary>
public class ContainerSelectCraftMenu : BaseWindow
{
	public GameObject CraftItem;

	private UIGrid _grid;
	private GenericCallback<string> _callback;

	public override void _OnAwake()
	{
		_grid = transform.Find("Panel_CraftScrollview/Grid").GetComponent<UIGrid>();
		base._OnAwake();
	}

	public void SetCallback(GenericCallback<string> callback)
	{
		_callback = callback;
	}

	public override void _OnOpen()
	{
		base._OnOpen();
		HelperGlobals.Instance.DestroyAllChildren(_grid.transform);
		foreach (string id in PlayerGlobals.Instance.GetOwnedRecipes())
		{
			RecipeData data = DataGlobals.Instance.GetRecipeData(id);
			if (data == null)
			{
				continue;
			}
			EquipmentData result = DataGlobals.Instance.GetEquipmentById(data.GetResultEquipmentId());
			GameObject child = NGUITools.AddChild(_grid.gameObject, CraftItem);
			child.name = id;
			string desc = PlayerGlobals.Instance.HasCraftIngredients(id, 1) ? "[99ff99]Ready to craft[-]" : "[e68f8f]Missing ingredients[-]";
			child.GetComponent<ButtonObjectBuildItem>().InitializeCraft(id, data.name, desc, string.Format("{0}G", PlayerGlobals.Instance.GetUpdatedCraftCost(data.GetCost())), result.sprite);
			_AddClick(child.GetComponent<UIButton>(), "_OnRecipeClick", id);
		}
		_grid.Reposition();
	}

	private void _OnRecipeClick(string id)
	{
		GenericCallback<string> callback = _callback;
		GuiGlobals.Instance.HideCraftablesMenu();
		if (callback != null)
		{
			callback(id);
		}
	}
}
