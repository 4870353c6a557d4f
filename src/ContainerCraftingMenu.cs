/*
 * The recipe id chosen in the select craft menu comes back through the _SetRecipe callback.
 * _Refresh redraws the name, recipe text and craft button from that id whenever the menu opens, a
 * recipe is picked or a craft is tried. Each craft makes one item, and only the result of
 * TryCraftItem decides whether it succeeds. The button state is just a preview taken from
 * HasCraftIngredients.
 */
using UnityEngine;

/// <summary>
/// Crafting: pick one of the owned recipes (the select craft menu), see its base item, ingredients,
/// price and result, and craft it when the ingredients and gold are there.
/// </summary>
public class ContainerCraftingMenu : BaseWindow
{
	private ContainerSelectCraftMenu _selectMenu;
	private UILabel _name;
	private UILabel _recipeText;
	private UIButton _craftButton;
	private string _recipeId;

	public override void _OnAwake()
	{
		_selectMenu = transform.parent.Find("Container_SelectCraftMenu").GetComponent<ContainerSelectCraftMenu>();
		_name = transform.Find("Name").GetComponent<UILabel>();
		_recipeText = transform.Find("Recipe").GetComponent<UILabel>();

		_AddButton("PickButton", "Recipes", _OnPickClick);
		_craftButton = _AddButton("CraftButton", "Craft", _OnCraftClick);

		base._OnAwake();
	}

	public override void _OnOpen()
	{
		base._OnOpen();
		_Refresh();
	}

	private void _OnPickClick()
	{
		// The callback is set before opening so that the pick lands in this menu.
		_selectMenu.SetCallback(_SetRecipe);
		_selectMenu.Open();
		GuiGlobals.Instance.AddToStack(_selectMenu);
	}

	private void _SetRecipe(string id)
	{
		_recipeId = id;
		_Refresh();
	}

	private void _Refresh()
	{
		// If no recipe is picked, or the id has no data, the menu shows the number of known
		// recipes and keeps Craft disabled.
		RecipeData data = (_recipeId == null) ? null : DataGlobals.Instance.GetRecipeData(_recipeId);
		if (data == null)
		{
			_name.text = "Pick a recipe";
			_recipeText.text = string.Format("{0} recipes known", PlayerGlobals.Instance.GetOwnedRecipes().Count);
			_craftButton.isEnabled = false;
			return;
		}
		EquipmentData result = DataGlobals.Instance.GetEquipmentById(data.GetResultEquipmentId());
		_name.text = string.Format("[FFCF34]{0}[-]", data.name);
		HelperGlobals.Instance.UpdateRecipeText(_recipeText, data);
		_recipeText.text += string.Format("\n\nCost: [FFCF34]{0}[-]G\nMakes: {1}, sells for {2}G (+{3}G crafted)",
			PlayerGlobals.Instance.GetUpdatedCraftCost(data.GetCost()), result.name, result.GetCost(), PlayerGlobals.Instance.GetAdditionalCraftedPrice(result.GetCost()));
		_craftButton.isEnabled = PlayerGlobals.Instance.HasCraftIngredients(_recipeId, 1);
	}

	private void _OnCraftClick()
	{
		if (PlayerGlobals.Instance.TryCraftItem(_recipeId, 1))
		{
			RecipeData data = DataGlobals.Instance.GetRecipeData(_recipeId);
			GuiGlobals.Instance.ShowSimpleMessage(string.Format("You crafted {0}! It is in your storage.", DataGlobals.Instance.GetEquipmentById(data.GetResultEquipmentId()).name));
		}
		// Refreshing after a craft, whether it failed or not, re-checks the ingredients for the
		// next one.
		_Refresh();
	}

	public override void _OnClose()
	{
		GuiGlobals.Instance.UnpauseShop();
		base._OnClose();
	}
}
