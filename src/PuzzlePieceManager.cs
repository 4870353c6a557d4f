using UnityEngine;

/// <summary>
/// Rolls a kill's loot in the battle scene: an item from the current dungeon's drops at the
/// player's equipment drop rate, else a little gold.
/// </summary>
public class PuzzlePieceManager : MonoBehaviour
{
	public static PuzzlePieceManager Instance;

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Gold runs 10 up to (dungeon level + 1) x 10, upper bound excluded.
	/// </summary>
	public void TryCreatingNewLoot()
	{
		DungeonData dungeon = DataGlobals.Instance.GetCurrentDungeonData();
		if (dungeon == null)
		{
			return;
		}
		if (dungeon.drops != null && dungeon.drops.Count > 0 && Random.Range(0, 100) < PlayerGlobals.Instance.GetPercentEquipDropRate())
		{
			InventoryScript.Instance.AddLoot(dungeon.drops[Random.Range(0, dungeon.drops.Count)]);
			return;
		}
		InventoryScript.Instance.AddGold(Random.Range(10, Mathf.Max(11, (dungeon.Level + 1) * 10)));
	}
}
