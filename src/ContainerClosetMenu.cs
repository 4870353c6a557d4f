/*
 * Fills a grid with one button per owned outfit id, and each button calls _OnOutfitClick with that
 * id. A click sets the shopkeeper's clothing to the outfit's sprite and adjusts the hair alpha. It
 * refreshes the character in the world only once the world has started. The wearing label is
 * rebuilt after each change by mapping the current clothing sprite back to an outfit id.
 */
using UnityEngine;

/// <summary>
/// The trunk of owned outfits: picking one dresses the shopkeeper in it. Shows the outfit worn and
/// the bonuses it gives.
/// </summary>
public class ContainerClosetMenu : BaseWindow
{
	public GameObject OutfitButton;
	private UIGrid _grid;
	private UILabel _wearingLabel;

	public override void _OnAwake()
	{
		_grid = transform.Find("Grid").GetComponent<UIGrid>();
		_wearingLabel = transform.Find("Wearing").GetComponent<UILabel>();

		base._OnAwake();
	}

	public override void _OnOpen()
	{
		// The grid is emptied first so that reopening does not stack a second set of buttons.
		HelperGlobals.Instance.DestroyAllChildren(_grid.transform);
		foreach (string id in PlayerGlobals.Instance.GetOwnedOutfits())
		{
			_AddListButton(_grid, OutfitButton, id, DataGlobals.Instance.GetDecorationData(id).name, "_OnOutfitClick", id);
		}
		_grid.repositionNow = true;
		_UpdateWearing();
		base._OnOpen();
	}

	private void _UpdateWearing()
	{
		// This goes from sprite back to id, because the player record is given the outfit's
		// sprite, not its id.
		string outfit = DataGlobals.Instance.FindOutfitIdBySprite(PlayerGlobals.Instance.GetSelfClothing());
		_wearingLabel.text = string.Format("Wearing: [FFCF34]{0}[-]\nATK +{1}  DEF +{2}  CHARM +{3}  GOLD +{4}",
			DataGlobals.Instance.GetDecorationData(outfit).name,
			PlayerGlobals.Instance.GetStrBonusOutfit(), PlayerGlobals.Instance.GetDefBonusOutfit(),
			PlayerGlobals.Instance.GetCharmBonusOutfit(), PlayerGlobals.Instance.GetGoldBonusOutfit());
	}

	private void _OnOutfitClick(string id)
	{
		PlayerGlobals.Instance.SetSelfClothing(DataGlobals.Instance.GetDecorationData(id).sprite);
		PlayerGlobals.Instance.UpdateHairAlpha(id);
		if (GuiGlobals.Instance.IsWorldStarted())
		{
			GuiGlobals.Instance.UpdateCharacterOutfit();
		}
		_UpdateWearing();
	}

	public override void _OnClose()
	{
		GuiGlobals.Instance.UnpauseShop();
		base._OnClose();
	}
}
