using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One dungeon run's bookkeeping in the battle scene: the loot the kills dropped, the gold, the
/// belt items used and the buffs they gave. Brought items that were not used go back to storage at
/// the end.
/// </summary>
public class InventoryScript : MonoBehaviour
{
	public static InventoryScript Instance;

	private List<string> _loot;
	private List<string> _itemsUsed;
	private int _gold;

	private void Awake()
	{
		Instance = this;
		_loot = new List<string>();
		_itemsUsed = new List<string>();
		_gold = 0;
	}

	public void AddLoot(string equipId)
	{
		_loot.Add(equipId);
	}

	public void AddGold(int amount)
	{
		_gold += amount;
	}

	public void AddItemUsed(string equipId)
	{
		_itemsUsed.Add(equipId);
	}

	/// <summary>
	/// The item's consume power joins the hero's augments for the rest of the run.
	/// </summary>
	public void AddBuff(string equipId)
	{
		EquipmentData data = DataGlobals.Instance.GetEquipmentById(equipId);
		ConsumePower power = data == null ? null : DataGlobals.Instance.GetConsumePowerById(data.consume_type);
		if (power != null && HeroScript.Instance != null)
		{
			HeroScript.Instance.m_Augments.Add(power);
		}
	}

	/// <summary>
	/// A won run keeps its loot: every dropped item goes to storage.
	/// </summary>
	public void GetAllTheLoot()
	{
		foreach (string id in _loot)
		{
			PlayerGlobals.Instance.AddItemToStorage(id);
		}
	}

	/// <summary>
	/// Returns the unused brought items to storage and gives the run's loot.
	/// </summary>
	public List<string> ReturnAllItems()
	{
		PlayerGlobals.Instance.ReturnItemsBrought();
		return _loot;
	}

	public List<string> ReturnAllUsedItems()
	{
		return _itemsUsed;
	}

	public int TallyGoldEarned()
	{
		return _gold;
	}
}
