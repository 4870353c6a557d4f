using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The merchant's shop: the unlocked consumables and seeds at the merchant's price (skills and a
/// merchant sale lower it). Buying puts the item in storage.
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
		_backButton.transform.Find("Label").GetComponent<UILabel>().text = "Back";
		_okButton.gameObject.SetActive(false);
	}

	public override void _OnOpen()
	{
		base._OnOpen();
		HelperGlobals.Instance.DestroyAllChildren(_grid.transform);
		_info.text = "What would you like to buy?";
		foreach (KeyValuePair<string, EquipmentData> pair in DataGlobals.Instance.GetEquipment())
		{
			EquipmentData data = pair.Value;
			if ((data.consume_type == null && data.secondary_category != "seed") ||
				!PlayerGlobals.Instance.IsQuestUnlocked(data.unlock))
			{
				continue;
			}
			GameObject child = NGUITools.AddChild(_grid.gameObject, MerchItem);
			child.name = pair.Key;
			child.GetComponent<ButtonRecipe>().SetInfo(pair.Key, data.name, string.Format("{0}G", PlayerGlobals.Instance.GetUpdatedMerchStoreCost(data.GetCost())), data.sprite, _OnBuy, _OnHover);
		}
		_grid.Reposition();
	}

	private void _OnHover(string id)
	{
		EquipmentData data = DataGlobals.Instance.GetEquipmentById(id);
		HelperGlobals.Instance.UpdateEquipmentEffects(_info, data);
		_info.text = string.Format("[FFCF34]{0}[-] (you have {1})\n{2}\n{3}", data.name, PlayerGlobals.Instance.GetStoredItemAmount(id), data.desc, _info.text);
	}

	private void _OnBuy(string id)
	{
		EquipmentData data = DataGlobals.Instance.GetEquipmentById(id);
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
