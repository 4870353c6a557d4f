using UnityEngine;

/// <summary>
/// The shopkeeper's own actions while the shop is open: call a customer, call a wave of customers
/// (once unlocked) and polish the displayed items (once the rag is unlocked). Calls cost gold and
/// then wait a while, less with the matching skills; nothing can be done while polishing or
/// upgrading, except stopping the polish.
/// </summary>
public class ContainerActionMenu : BaseWindow
{
	private const float CALL_COOLDOWN = 10f;
	private const float WAVE_COOLDOWN = 60f;

	private UIButton _callButton;
	private UIButton _waveButton;
	private UIButton _polishButton;
	private float _callReady = 0f;
	private float _waveReady = 0f;

	public override void _OnAwake()
	{
		_callButton = _AddButton("CallButton", _OnCall);
		_waveButton = _AddButton("WaveButton", _OnWave);
		_polishButton = _AddButton("PolishButton", _OnPolish);
		base._OnAwake();
		_backButton.transform.Find("Label").GetComponent<UILabel>().text = "Back";
		_okButton.gameObject.SetActive(false);
	}

	private UIButton _AddButton(string path, EventDelegate.Callback onClick)
	{
		UIButton button = transform.Find(path).GetComponent<UIButton>();
		EventDelegate.Add(button.onClick, onClick);
		return button;
	}

	public override void _OnOpen()
	{
		base._OnOpen();
		Update();
	}

	private void Update()
	{
		bool allowed = GuiGlobals.Instance.IsActionAllowedMode() && !GuiGlobals.Instance.IsPaused();
		PlayerGlobals player = PlayerGlobals.Instance;

		_SetButton(_callButton, allowed && Time.time >= _callReady, Time.time >= _callReady ?
			string.Format("Call a customer ({0}G)", player.GetCallCost()) : string.Format("Call again in {0}s", Mathf.CeilToInt(_callReady - Time.time)));

		_waveButton.gameObject.SetActive(player.IsQuestUnlocked(Constants.UnlockId.Unlock_Customer_Wave));
		_SetButton(_waveButton, allowed && Time.time >= _waveReady, Time.time >= _waveReady ?
			string.Format("Customer wave ({0}G)", player.GetWaveCost()) : string.Format("Wave again in {0}s", Mathf.CeilToInt(_waveReady - Time.time)));

		_polishButton.gameObject.SetActive(player.IsQuestUnlocked(Constants.UnlockId.Unlock_Polish_Rag));
		_SetButton(_polishButton, allowed || GuiGlobals.Instance.IsPolishMode(), GuiGlobals.Instance.IsPolishMode() ?
			"Stop polishing" : string.Format("Polish ({0}G each)", player.GetPolishCost()));
	}

	private void _SetButton(UIButton button, bool enabled, string caption)
	{
		button.isEnabled = enabled;
		button.transform.Find("Label").GetComponent<UILabel>().text = caption;
	}

	private void _OnCall()
	{
		if (!PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetCallCost()))
		{
			GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(");
			return;
		}
		GuiGlobals.Instance.CallCustomer();
		_callReady = Time.time + Mathf.Max(1f, (CALL_COOLDOWN - PlayerGlobals.Instance.GetCustomerCallDecrease()) / PlayerGlobals.Instance.GetCustomerCallDividend());
	}

	private void _OnWave()
	{
		if (!PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetWaveCost()))
		{
			GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(");
			return;
		}
		GuiGlobals.Instance.StartCustomerWave(DataGlobals.Instance.GetRandomCharacterId());
		_waveReady = Time.time + Mathf.Max(1f, WAVE_COOLDOWN - PlayerGlobals.Instance.GetWaveActionRateDecrease());
	}

	private void _OnPolish()
	{
		bool polish = !GuiGlobals.Instance.IsPolishMode();
		GuiGlobals.Instance.SetPolishMode(polish);
		// Polish off leaves mode None, where UnpauseShop refuses; selling goes on in Sell mode.
		if (!polish)
			GuiGlobals.Instance.SetMode(Constants.MenuButton.Sell);
		Close();
	}
}
