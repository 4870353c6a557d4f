/*
 * Shows a fixture's level and its next upgrade, and charges for that upgrade. An opener calls
 * SetSender before opening. _UpdateInfo redraws the window when it opens and after each purchase.
 * _GetCost supplies both the shown price and the charged price, so the two match. Closing drops
 * the fixture and unpauses the shop.
 */
using UnityEngine;

/// <summary>
/// Upgrades a placed fixture one level: each level past the first grants the next skill of the
/// fixture's upgrade list, at the fixture's cost times its level, less the upgrade discount.
/// </summary>
public class ContainerUpgrade : BaseWindow
{
	private ShelfObject _sender;
	private UILabel _infoLabel;
	private UIButton _upgradeButton;
	private UILabel _upgradeLabel;

	public override void _OnAwake()
	{
		_infoLabel = transform.Find("Info").GetComponent<UILabel>();
		_upgradeButton = _AddButton("UpgradeButton", string.Empty, _OnUpgradeClick);
		_upgradeLabel = _upgradeButton.transform.Find("Label").GetComponent<UILabel>();

		base._OnAwake();
	}

	public void SetSender(ShelfObject sender)
	{
		_sender = sender;
	}

	public override void _OnOpen()
	{
		_UpdateInfo();
		base._OnOpen();
	}

	private int _GetCost()
	{
		FixtureData data = DataGlobals.Instance.GetFixtureById(_sender.GetNonUniqueId());
		// For example, a fixture costing 200 at level 3 gives 600, before the upgrade discount.
		return PlayerGlobals.Instance.GetUpdatedFixtureUpgradeCost(data.GetCost() * _sender.GetLevel());
	}

	private void _UpdateInfo()
	{
		if (_sender == null)
		{
			_infoLabel.text = "Select a fixture to upgrade";
			// Hiding the button keeps _OnUpgradeClick from running without a fixture.
			_upgradeButton.gameObject.SetActive(false);
			return;
		}
		FixtureData data = DataGlobals.Instance.GetFixtureById(_sender.GetNonUniqueId());
		int level = _sender.GetLevel();
		_infoLabel.text = string.Format("[FFCF34]{0}[-]\nLevel {1}", data.name, level);
		// level L holds the first L-1 upgrades
		bool canUpgrade = level - 1 < data.GetUpgrades().Count;
		if (canUpgrade)
		{
			// For example, level 1 uses index 0; with two upgrades, level 3 counts as fully
			// upgraded.
			SkillData skill = DataGlobals.Instance.GetSkillData(data.GetUpgrades()[level - 1]);
			_infoLabel.text += string.Format("\n\nNext: [efccad]{0}[-]\n{1}", skill.name, skill.desc);
			_upgradeLabel.text = string.Format("Upgrade ({0:n0} G)", _GetCost());
		}
		else
		{
			_infoLabel.text += "\n\nFully upgraded";
		}
		_upgradeButton.gameObject.SetActive(canUpgrade);
	}

	private void _OnUpgradeClick()
	{
		if (!_Pay(_GetCost()))
		{
			// A failed payment changes nothing.
			return;
		}
		FixtureData data = DataGlobals.Instance.GetFixtureById(_sender.GetNonUniqueId());
		// The index is read before the level rises, so it matches the skill that was shown.
		string upgrade = data.GetUpgrades()[_sender.GetLevel() - 1];
		_sender.SetLevel(_sender.GetLevel() + 1);
		GuiGlobals.Instance.ApplySkillOrBoost(upgrade);
		_UpdateInfo();
	}

	public override void _OnClose()
	{
		_sender = null;
		GuiGlobals.Instance.UnpauseShop();
		base._OnClose();
	}
}
