/*
 * Every open rebuilds the list from two sources: unlocked fixtures with a positive price, shown at
 * the player's adjusted price, and shelves the player has in storage. A bought fixture is charged
 * through _Pay in _OnBuildNew; a stored one is placed free, with its level and durability, in
 * _OnBuildStored. Both refuse while the overlap bar still holds a fixture, and both end by closing
 * the menu and opening the overlap bar. Hovering fills the info label.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists the fixtures the player can buy (unlocked, with a price) and the ones kept in storage.
/// Picking one closes the menu and puts the new fixture on the grid, where the overlap bar places
/// it or takes it back.
/// </summary>
public class ContainerBuildMenu : BaseWindow
{
	public GameObject BuildItem;

	private UIGrid _grid;
	private UILabel _info;

	public override void _OnAwake()
	{
		_grid = transform.Find("Panel_BuildScrollview/Grid").GetComponent<UIGrid>();
		_info = transform.Find("Info").GetComponent<UILabel>();
		base._OnAwake();
	}

	public override void _OnOpen()
	{
		base._OnOpen();
		// Clear the old entries first, or every reopen would add a second copy of each entry.
		HelperGlobals.Instance.DestroyAllChildren(_grid.transform);
		_info.text = "Pick a fixture to build.";

		int count = 0;
		foreach (KeyValuePair<string, FixtureData> pair in DataGlobals.Instance.GetFixtures())
		{
			FixtureData data = pair.Value;
			// A fixture with a cost of zero or less is never offered for sale, even when its
			// unlock is met.
			if (data.GetCost() <= 0 || !PlayerGlobals.Instance.IsQuestUnlocked(data.unlock))
			{
				continue;
			}
			string cost = PlayerGlobals.Instance.GetUpdatedFixtureCost(data.GetCost()).ToString();
			_AddItem(pair.Key).Initialize(pair.Key, data.name, 100f, cost, data.sprite, Constants.RewardCategory.Fixture, _OnBuildNew);
			count++;
		}
		foreach (ShelfStruct shelf in PlayerGlobals.Instance.GetShelvesInStorage())
		{
			FixtureData data = DataGlobals.Instance.GetFixtureById(shelf.shelfId);
			// The grid's child count goes into the name so that two stored shelves with the same
			// id still get distinct object names. The level and durability passed here come back
			// to _OnBuildStored when the entry is clicked.
			_AddItem(string.Format("{0}_stored{1}", shelf.shelfId, _grid.transform.childCount)).Initialize(shelf.shelfId, shelf.shelfLevel, string.Format("{0} (stored)", data.name), shelf.durability, data.sprite, Constants.RewardCategory.Fixture, _OnBuildStored);
		}
		// every fixture on offer has now been seen
		PlayerGlobals.Instance.SetSeenShelves(count);
		_grid.Reposition();
	}

	private ButtonObjectBuildItem _AddItem(string name)
	{
		GameObject child = NGUITools.AddChild(_grid.gameObject, BuildItem);
		child.name = name;
		return child.GetComponent<ButtonObjectBuildItem>();
	}

	public void OnHoverBuild(string id, int lvl, bool b)
	{
		FixtureData data = DataGlobals.Instance.GetFixtureById(id);
		// A hover that ends, or an unknown id, leaves the info text as it was.
		if (!b || data == null)
		{
			return;
		}
		string text = string.Format("[FFCF34]{0}[-] Lv. {1}\n{2}\nSize: {3}x{4}", data.name, lvl, data.desc, data.cols, data.rows);
		foreach (string skill in data.GetEffects())
		{
			text += string.Format("\n+{0}", DataGlobals.Instance.GetSkillNameFromId(skill));
		}
		_info.text = text;
	}

	private bool _CanStartBuilding()
	{
		if (GuiGlobals.Instance.IsBuildOverlapOpen())
		{
			GuiGlobals.Instance.ShowSimpleMessage("Place the fixture you are holding first.");
			return false;
		}
		return true;
	}

	private void _OnBuildNew(string id, int level, float dur)
	{
		if (!_CanStartBuilding())
		{
			return;
		}
		// The price is worked out again at click time from the data, the same way the list did. If
		// _Pay turns it down, nothing is built and the menu stays open.
		if (!_Pay(PlayerGlobals.Instance.GetUpdatedFixtureCost(DataGlobals.Instance.GetFixtureById(id).GetCost())))
		{
			return;
		}
		Close();
		GuiGlobals.Instance.CreateNewFixture(id);
		GuiGlobals.Instance.ShowBuildOverlap(true);
	}

	private void _OnBuildStored(string id, int level, float dur)
	{
		if (!_CanStartBuilding())
		{
			return;
		}
		Close();
		// No payment here: the stored shelf brings back its own level and durability.
		GuiGlobals.Instance.CreateFixtureFromStorage(id, level, dur);
		GuiGlobals.Instance.ShowBuildOverlap(true);
	}
}
