using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The shop's mode buttons. In the setup phase: build, stock, decorate, craft, merchant, training,
/// bank, closet, collections, world map and start selling; while selling: actions, stock, call a
/// customer, a customer wave (the PopupWave child) and the world map, which ends the day early.
/// Buttons that need an unlock stay hidden until it is unlocked. GuiGlobals.RefreshBottomPanel
/// reopens the panel to re-evaluate them.
/// </summary>
public class PanelBottomMenu : BaseWindow
{
	private UIGrid _grid;
	private PopupWave _popupWave;
	private GameObject _worldMapArrow;

	private List<UIButton> _setupButtons;
	private List<UIButton> _sellButtons;
	// buttons hidden until their unlock
	private Dictionary<UIButton, Constants.UnlockId> _unlocks;

	private UIButton _worldMapButton;
	private UILabel _callLabel;
	private UILabel _waveLabel;

	public override void _OnAwake()
	{
		_grid = transform.Find("Grid").GetComponent<UIGrid>();
		_popupWave = transform.Find("PopupWave").GetComponent<PopupWave>();
		_setupButtons = new List<UIButton>();
		_sellButtons = new List<UIButton>();
		_unlocks = new Dictionary<UIButton, Constants.UnlockId>();

		_setupButtons.Add(_AddButton("Build", "Build", _OnBuildClick));
		_setupButtons.Add(_AddButton("Stock", "Stock", _OnStockClick));
		_setupButtons.Add(_AddButton("Decorate", "Decorate", _OnDecorateClick, Constants.UnlockId.Decorate_Shops));
		_setupButtons.Add(_AddButton("Craft", "Craft", _OnCraftClick, Constants.UnlockId.Blacksmith_Crafting));
		_setupButtons.Add(_AddButton("Merchant", "Merchant", _OnMerchantClick, Constants.UnlockId.Merchant_Selling));
		_setupButtons.Add(_AddButton("Training", "Training", _OnTrainingClick, Constants.UnlockId.Training_Grounds));
		_setupButtons.Add(_AddButton("Bank", "Bank", _OnBankClick));
		_setupButtons.Add(_AddButton("Closet", "Closet", _OnClosetClick, Constants.UnlockId.Unlock_Closet));
		_setupButtons.Add(_AddButton("Collections", "Collections", _OnCollectionsClick));
		_setupButtons.Add(_AddButton("StartSelling", "Start Selling", _OnStartSellingClick));

		_sellButtons.Add(_AddButton("Action", "Actions", _OnActionClick, Constants.UnlockId.Self_Action));
		_sellButtons.Add(_AddButton("StockSell", "Stock", _OnStockClick));
		UIButton call = _AddButton("Call", string.Empty, _OnCallClick);
		_callLabel = call.transform.Find("Label").GetComponent<UILabel>();
		_sellButtons.Add(call);
		UIButton wave = _AddButton("Wave", string.Empty, _OnWaveClick, Constants.UnlockId.Unlock_Customer_Wave);
		_waveLabel = wave.transform.Find("Label").GetComponent<UILabel>();
		_sellButtons.Add(wave);

		// shown in both phases
		_worldMapButton = _AddButton("WorldMap", "World Map", _OnWorldMapClick);
		_worldMapArrow = _worldMapButton.transform.Find("Arrow").gameObject;
		_worldMapArrow.SetActive(false);

		base._OnAwake();
		// nothing to go back to
		_backButton.gameObject.SetActive(false);
		_okButton.gameObject.SetActive(false);
	}

	private UIButton _AddButton(string name, string caption, EventDelegate.Callback onClick, Constants.UnlockId unlock = Constants.UnlockId.BasicBeginning)
	{
		UIButton button = _grid.transform.Find(name).GetComponent<UIButton>();
		button.transform.Find("Label").GetComponent<UILabel>().text = caption;
		EventDelegate.Add(button.onClick, onClick);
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
		_callLabel.text = string.Format("Call Customer ({0}G)", PlayerGlobals.Instance.GetCallCost());
		_waveLabel.text = string.Format("Customer Wave ({0}G)", PlayerGlobals.Instance.GetWaveCost());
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

	/// <summary>
	/// StartWorld opens the shop in mode None, where UnpauseShop refuses; the selling mode lets
	/// EndBuildPhase set the customers going.
	/// </summary>
	private void _OnStartSellingClick()
	{
		GuiGlobals.Instance.StartWorld();
		GuiGlobals.Instance.SetMode(Constants.MenuButton.Sell);
		GuiGlobals.Instance.EndBuildPhase();
	}

	// selling phase
	private void _OnActionClick()
	{
		GuiGlobals.Instance.ShowActionMenu();
	}

	private void _OnCallClick()
	{
		if (PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetCallCost()))
		{
			GuiGlobals.Instance.CallCustomer();
		}
		else
		{
			GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(");
		}
	}

	/// <summary>
	/// The popup spins through customer faces; stopping it brings a wave of the face it shows.
	/// </summary>
	private void _OnWaveClick()
	{
		if (PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetWaveCost()))
		{
			_popupWave.SetBackCallback(GuiGlobals.Instance.StartCustomerWave);
			_popupWave.Open();
			GuiGlobals.Instance.AddToStack(_popupWave);
		}
		else
		{
			GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(");
		}
	}

	// both phases
	private void _OnWorldMapClick()
	{
		_worldMapArrow.SetActive(false);
		string msg = GuiGlobals.Instance.IsSetupMode() ? "Leave your shop for the World Map?" : "Close your shop early? The day will end.";
		GuiGlobals.Instance.ShowSimpleOptionMessage(msg, true, GuiGlobals.Instance.KillShopScene, null);
	}
}
