using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The shop's mode buttons. In the setup phase: build, stock, decorate, craft, merchant, training,
/// bank, closet, collections, world map and start selling; while selling: actions (calls, the
/// customer wave, polish), stock and the world map, which ends the day early.
/// Buttons that need an unlock stay hidden until it is unlocked. GuiGlobals.RefreshBottomPanel
/// reopens the panel to re-evaluate them.
/// </summary>
public class PanelBottomMenu : BaseWindow
{
	private UIGrid _grid;
	private GameObject _worldMapArrow;

	private List<UIButton> _setupButtons;
	private List<UIButton> _sellButtons;
	// buttons hidden until their unlock
	private Dictionary<UIButton, Constants.UnlockId> _unlocks;

	private UIButton _worldMapButton;

	public override void _OnAwake()
	{
		_grid = transform.Find("Grid").GetComponent<UIGrid>();
		_setupButtons = new List<UIButton>();
		_sellButtons = new List<UIButton>();
		_unlocks = new Dictionary<UIButton, Constants.UnlockId>();

		_setupButtons.Add(_AddGridButton("Build", "Build", _OnBuildClick));
		_setupButtons.Add(_AddGridButton("Stock", "Stock", _OnStockClick));
		_setupButtons.Add(_AddGridButton("Decorate", "Decorate", _OnDecorateClick, Constants.UnlockId.Decorate_Shops));
		_setupButtons.Add(_AddGridButton("Craft", "Craft", _OnCraftClick, Constants.UnlockId.Blacksmith_Crafting));
		_setupButtons.Add(_AddGridButton("Merchant", "Merchant", _OnMerchantClick, Constants.UnlockId.Merchant_Selling));
		_setupButtons.Add(_AddGridButton("Training", "Training", _OnTrainingClick, Constants.UnlockId.Training_Grounds));
		_setupButtons.Add(_AddGridButton("Bank", "Bank", _OnBankClick));
		_setupButtons.Add(_AddGridButton("Closet", "Closet", _OnClosetClick, Constants.UnlockId.Unlock_Closet));
		_setupButtons.Add(_AddGridButton("Collections", "Collections", _OnCollectionsClick));
		_setupButtons.Add(_AddGridButton("StartSelling", "Start Selling", _OnStartSellingClick));

		_sellButtons.Add(_AddGridButton("Action", "Actions", _OnActionClick, Constants.UnlockId.Self_Action));
		_sellButtons.Add(_AddGridButton("StockSell", "Stock", _OnStockClick));

		// shown in both phases
		_worldMapButton = _AddGridButton("WorldMap", "World Map", _OnWorldMapClick);
		_worldMapArrow = _worldMapButton.transform.Find("Arrow").gameObject;
		_worldMapArrow.SetActive(false);

		base._OnAwake();
		// nothing to go back to
		_backButton.gameObject.SetActive(false);
	}

	private UIButton _AddGridButton(string name, string caption, EventDelegate.Callback onClick, Constants.UnlockId unlock = Constants.UnlockId.BasicBeginning)
	{
		UIButton button = _AddButton("Grid/" + name, caption, onClick);
		_unlocks.Add(button, unlock);
		return button;
	}

	public override void _OnOpen()
	{
		// unlocks can refresh the panel away from a shop; it belongs to the shop only
		if (!GuiGlobals.Instance.IsWorldStarted())
		{
			Close();
			return;
		}
		bool isSetup = GuiGlobals.Instance.IsSetupMode();
		foreach (UIButton button in _setupButtons)
		{
			button.gameObject.SetActive(isSetup && PlayerGlobals.Instance.IsQuestUnlocked(_unlocks[button]));
		}
		foreach (UIButton button in _sellButtons)
		{
			button.gameObject.SetActive(!isSetup && PlayerGlobals.Instance.IsQuestUnlocked(_unlocks[button]));
		}
		_worldMapButton.isEnabled = true;
		_grid.repositionNow = true;
		base._OnOpen();
	}

	/// <summary>
	/// Points the player at the world map button, which closes the shop before the day is over.
	/// </summary>
	public void EndEarlyTutorial()
	{
		_worldMapArrow.SetActive(true);
		GuiGlobals.Instance.ShowMessageOverlay("Sold enough for today? Click the [B7FFC1]World Map[-] button to close your shop early and end the day.");
	}

	public void DisableWorldMapButton()
	{
		_worldMapButton.isEnabled = false;
	}

	// setup phase
	private void _OnBuildClick()
	{
		GuiGlobals.Instance.ShowBuildMenu();
	}

	private void _OnStockClick()
	{
		GuiGlobals.Instance.ShowInventoryMenu();
	}

	private void _OnDecorateClick()
	{
		GuiGlobals.Instance.PauseShop();
		GuiGlobals.Instance.ShowDecorateMenu();
	}

	private void _OnCraftClick()
	{
		GuiGlobals.Instance.ShowCraftMenu();
	}

	private void _OnMerchantClick()
	{
		GuiGlobals.Instance.ShowMerchantMenu();
	}

	private void _OnTrainingClick()
	{
		GuiGlobals.Instance.ShowTrainingMenu();
	}

	private void _OnBankClick()
	{
		GuiGlobals.Instance.ShowBankMenu();
	}

	private void _OnClosetClick()
	{
		GuiGlobals.Instance.ShowClosetMenu();
	}

	private void _OnCollectionsClick()
	{
		GuiGlobals.Instance.ShowCollectionsMenu(Constants.CollectionButton.Pets);
	}

	private void _OnStartSellingClick()
	{
		GuiGlobals.Instance.StartWorld();
		GuiGlobals.Instance.EndBuildPhase();
	}

	// selling phase
	private void _OnActionClick()
	{
		GuiGlobals.Instance.ShowActionMenu();
	}

	// both phases
	private void _OnWorldMapClick()
	{
		_worldMapArrow.SetActive(false);
		GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false);
		string msg = GuiGlobals.Instance.IsSetupMode() ? "Leave your shop for the World Map?" : "Close your shop early? The day will end.";
		GuiGlobals.Instance.ShowSimpleOptionMessage(msg, true, GuiGlobals.Instance.KillShopScene, null);
	}
}
