/*
 * ShowMenu clears the grid, fills it for the chosen tab, opens the window and pushes it on the GUI
 * stack. The tab buttons go through GuiGlobals rather than calling ShowMenu directly. Pets become
 * clickable list buttons, while boosts and badges are plain labelled items from _AddItem. Clicking
 * a pet hands its id to AddCompanion and then goes back.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's collections in three tabs: owned pets (picking one takes it along on the prepare
/// screen), the boosts at work (the shop's fixture skills and the timed skills) and the badges.
/// </summary>
public class ContainerCollectionsPane : BaseWindow
{
	public GameObject CollectionItem;
	private UIGrid _grid;
	private UILabel _titleLabel;

	public override void _OnAwake()
	{
		_grid = transform.Find("Grid").GetComponent<UIGrid>();
		_titleLabel = transform.Find("Title").GetComponent<UILabel>();
		_AddButton("Tabs/Pets", "Pets", _OnPetsTabClick);
		_AddButton("Tabs/Boosts", "Boosts", _OnBoostsTabClick);
		_AddButton("Tabs/Badges", "Badges", _OnBadgesTabClick);

		base._OnAwake();
	}

	public void ShowMenu(Constants.CollectionButton collectionType)
	{
		HelperGlobals.Instance.DestroyAllChildren(_grid.transform);
		// Any value other than Pets or Boosts shows the badges.
		switch (collectionType)
		{
			case Constants.CollectionButton.Pets:
				_ShowPets();
				break;
			case Constants.CollectionButton.Boosts:
				_ShowBoosts();
				break;
			default:
				_ShowBadges();
				break;
		}
		_grid.repositionNow = true;
		Open();
		GuiGlobals.Instance.AddToStack(this);
	}

	private void _AddItem(string text)
	{
		// The item is created under the grid without a click handler, and only its label is set.
		GameObject go = NGUITools.AddChild(_grid.gameObject, CollectionItem);
		go.transform.Find("Label").GetComponent<UILabel>().text = text;
	}

	private void _ShowPets()
	{
		_titleLabel.text = "Pets";
		foreach (string id in PlayerGlobals.Instance.GetOwnedPets())
		{
			PetData data = DataGlobals.Instance.GetPetDataById(id);
			_AddListButton(_grid, CollectionItem, id, string.Format("{0} ({1})\nPet Power: {2}{3}", data.name, data.category, data.power,
				PlayerGlobals.Instance.IsPetActive(id) ? "\n[B7FFC1]Coming along[-]" : string.Empty), "_OnPetClick", id);
		}
	}

	private void _ShowBoosts()
	{
		_titleLabel.text = "Boosts";
		// Shop buffs are listed only while the world is running; the timed skills below are listed
		// in either case.
		if (GuiGlobals.Instance.IsWorldStarted())
		{
			foreach (KeyValuePair<string, int> buff in GuiGlobals.Instance.GetCurrentWorldBuffs())
			{
				_AddItem(string.Format("{0} x{1}", DataGlobals.Instance.GetSkillNameFromId(buff.Key), buff.Value));
			}
		}
		foreach (KeyValuePair<string, float> skill in PlayerGlobals.Instance.GetActiveSkills())
		{
			// The format {1:0} rounds the remaining seconds to a whole number, so 12.6 shows as
			// 13s.
			_AddItem(string.Format("{0} ({1:0}s left)", DataGlobals.Instance.GetSkillNameFromId(skill.Key), skill.Value));
		}
	}

	private void _ShowBadges()
	{
		_titleLabel.text = "Badges";
		foreach (Constants.Badge badge in System.Enum.GetValues(typeof(Constants.Badge)))
		{
			// Not_Found is skipped so it gets no entry; every other Badge value is listed, whether
			// it is unlocked or not.
			if (badge == Constants.Badge.Not_Found)
			{
				continue;
			}
			bool isUnlocked = PlayerGlobals.Instance.IsBadgeUnlocked(badge);
			// Locked badges are shown in grey, with a hint in place of their description.
			_AddItem(string.Format("{0}{1}[-]\n{2}", isUnlocked ? "[FFD035]" : "[808080]", Constants.GetBadgeString(badge),
				isUnlocked ? DataGlobals.Instance.GetBadgeDescription(badge) : "Not earned yet"));
		}
	}

	private void _OnPetClick(string id)
	{
		// fills the prepare screen's chosen companion slot, if one is waiting
		GuiGlobals.Instance.AddCompanion(id);
		_OnBack();
	}

	private void _OnPetsTabClick()
	{
		GuiGlobals.Instance.ShowCollectionsMenu(Constants.CollectionButton.Pets);
	}

	private void _OnBoostsTabClick()
	{
		GuiGlobals.Instance.ShowBoostsMenu();
	}

	private void _OnBadgesTabClick()
	{
		GuiGlobals.Instance.ShowBadgeCollection();
	}
}
