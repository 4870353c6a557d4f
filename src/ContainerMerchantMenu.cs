/*
 * Each open clears the grid and rebuilds three groups of items: equipment, pets and decorations.
 * Each group has its own click and hover callbacks, passed to ButtonRecipe. Every shown price and
 * every charge goes through GetUpdatedMerchStoreCost, so the listed price and the charge agree.
 * Hovering writes the item's details into the info label, and each purchase reports its outcome
 * there too.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The merchant's shop: the unlocked consumables and seeds at the merchant's price (skills and a
/// merchant sale lower it). Buying puts the item in storage. Once adoptions are unlocked she also
/// has pets, one of each to a player, and once shops can be decorated, decorations.
/// </summary>
public class ContainerMerchantMenu : BaseWindow
{
	public GameObject MerchItem;

	private UIGrid _grid;
	private UILabel _info;

	public override void _OnAwake()
	{
		_grid = transform.Find("Panel_MerchantScrollview/Grid").GetComponent<UIGrid>();
		_info = transform.Find("Info").GetComponent<UILabel>();
		base._OnAwake();
	}

	public override void _OnOpen()
	{
		// The info text is reset here, so a caller that reopens to refresh the list must set its
		// message afterwards.
		base._OnOpen();
		HelperGlobals.Instance.DestroyAllChildren(_grid.transform);
		_info.text = "What would you like to buy?";
		foreach (KeyValuePair<string, EquipmentData> pair in DataGlobals.Instance.GetEquipment())
		{
			EquipmentData data = pair.Value;
			// Equipment is listed only if it has a consume type or is a seed, and its unlock has
			// been met.
			if ((data.consume_type == null && data.secondary_category != "seed") ||
				!PlayerGlobals.Instance.IsQuestUnlocked(data.unlock))
			{
				continue;
			}
			_AddItem(pair.Key, data.name, data.GetCost(), data.sprite, _OnBuy, _OnHover);
		}
		foreach (KeyValuePair<string, PetData> pair in DataGlobals.Instance.GetPets())
		{
			if (!PlayerGlobals.Instance.IsQuestUnlocked(pair.Value.unlock))
			{
				continue;
			}
			_AddItem(pair.Key, pair.Value.name, pair.Value.GetCost(), pair.Value.sprite, _OnAdopt, _OnHoverPet);
		}
		// decorations for the shop once it can be decorated, each bought once
		foreach (KeyValuePair<string, DecorationData> pair in DataGlobals.Instance.GetDecorations())
		{
			// A decoration needs both the shop-wide decorate unlock and its own unlock, and it
			// drops out once the player has it.
			if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Decorate_Shops) || !PlayerGlobals.Instance.IsQuestUnlocked(pair.Value.unlock) ||
				PlayerGlobals.Instance.DoesDecorationExist(pair.Key))
			{
				continue;
			}
			_AddItem(pair.Key, pair.Value.name, pair.Value.GetCost(), pair.Value.sprite, _OnBuyDecoration, _OnHoverDecoration);
		}
		_grid.Reposition();
	}

	private void _AddItem(string id, string name, int cost, string sprite, GenericCallback<string> onClick, GenericCallback<string> onHover)
	{
		GameObject child = NGUITools.AddChild(_grid.gameObject, MerchItem);
		child.name = id;
		// The label shows the adjusted price, not the data's base cost.
		child.GetComponent<ButtonRecipe>().SetInfo(id, name, string.Format("{0}G", PlayerGlobals.Instance.GetUpdatedMerchStoreCost(cost)), sprite, onClick, onHover);
	}

	private void _OnHoverPet(string id)
	{
		PetData data = DataGlobals.Instance.GetPetDataById(id);
		_info.text = string.Format("[FFCF34]{0}[-]{1}\n{2}\nPet Power: {3}", data.name, PlayerGlobals.Instance.DoesPetExist(id) ? " (yours)" : string.Empty, data.desc, data.power);
	}

	/// <summary>
	/// AddPet refuses a pet already owned, with its own message.
	/// </summary>
	private void _OnAdopt(string id)
	{
		PetData data = DataGlobals.Instance.GetPetDataById(id);
		int cost = PlayerGlobals.Instance.GetUpdatedMerchStoreCost(data.GetCost());
		// Gold is checked first and taken only once AddPet accepts the pet.
		if (!PlayerGlobals.Instance.HasEnoughGold(cost))
		{
			_info.text = "You don't have enough money :(";
			return;
		}
		if (PlayerGlobals.Instance.AddPet(id))
		{
			PlayerGlobals.Instance.SubtractGold(cost);
			_info.text = string.Format("{0} is yours! Take it along from the prepare screen.", data.name);
		}
	}

	private void _OnHoverDecoration(string id)
	{
		HelperGlobals.Instance.UpdateDecorationText(_info, DataGlobals.Instance.GetDecorationData(id));
	}

	/// <summary>
	/// A bought decoration leaves the list and waits in the decorate menu.
	/// </summary>
	private void _OnBuyDecoration(string id)
	{
		DecorationData data = DataGlobals.Instance.GetDecorationData(id);
		// The result of SubtractGold doubles as the gold check; on false the decoration is not
		// added.
		if (!PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetUpdatedMerchStoreCost(data.GetCost())))
		{
			_info.text = "You don't have enough money :(";
			return;
		}
		PlayerGlobals.Instance.AddDecoration(id);
		// Reopening rebuilds the list so the bought decoration disappears, and then the message
		// replaces the greeting that _OnOpen set.
		_OnOpen();
		_info.text = string.Format("Bought {0}! Put it up from the decorate menu.", data.name);
	}

	private void _OnHover(string id)
	{
		EquipmentData data = DataGlobals.Instance.GetEquipmentById(id);
		// UpdateEquipmentEffects writes the effects into the label first; the next line wraps that
		// text with the name, the stored count and the description.
		HelperGlobals.Instance.UpdateEquipmentEffects(_info, data);
		_info.text = string.Format("[FFCF34]{0}[-] (you have {1})\n{2}\n{3}", data.name, PlayerGlobals.Instance.GetStoredItemAmount(id), data.desc, _info.text);
	}

	private void _OnBuy(string id)
	{
		EquipmentData data = DataGlobals.Instance.GetEquipmentById(id);
		// Storage holds at most 99 of one item, and this is checked before any gold is taken.
		if (PlayerGlobals.Instance.GetStoredItemAmount(id) >= 99)
		{
			_info.text = "Your storage can't hold any more of those.";
			return;
		}
		if (!PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetUpdatedMerchStoreCost(data.GetCost())))
		{
			_info.text = "You don't have enough money :(";
			return;
		}
		PlayerGlobals.Instance.AddItemToStorage(id);
		_info.text = string.Format("Bought {0}! You have {1}.", data.name, PlayerGlobals.Instance.GetStoredItemAmount(id));
	}

	public override void _OnClose()
	{
		GuiGlobals.Instance.UnpauseShop();
		base._OnClose();
	}
}
