using UnityEngine;

/// <summary>
/// The shopkeeper's own actions while the shop is open: call a customer, call a wave of customers
/// (once unlocked; the PopupWave beside this menu picks their face) and polish the displayed items
/// (once the rag is unlocked). Calls cost gold and then wait a while, less with the matching
/// skills; nothing can be done while polishing or upgrading, except stopping the polish.
/// </summary>
public class ContainerActionMenu : BaseWindow
{
	private const float CALL_COOLDOWN = 10f;
	private const float WAVE_COOLDOWN = 60f;

	private UIButton _callButton;
	private UIButton _waveButton;
	private UIButton _polishButton;
	private PopupWave _popupWave;
	private float _callReady = 0f;
	private float _waveReady = 0f;

	public override void _OnAwake()
	{
		_callButton = _AddButton("CallButton", string.Empty, _OnCall);
		_waveButton = _AddButton("WaveButton", string.Empty, _OnWave);
		_polishButton = _AddButton("PolishButton", string.Empty, _OnPolish);
		_popupWave = transform.parent.Find("PopupWave").GetComponent<PopupWave>();
		base._OnAwake();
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
		if (!_Pay(PlayerGlobals.Instance.GetCallCost()))
		{
			return;
		}
		GuiGlobals.Instance.CallCustomer();
		_callReady = Time.time + Mathf.Max(1f, (CALL_COOLDOWN - PlayerGlobals.Instance.GetCustomerCallDecrease()) / PlayerGlobals.Instance.GetCustomerCallDividend());
	}

	/// <summary>
	/// The popup spins through customer faces; stopping it brings a wave of the face it shows.
	/// </summary>
	private void _OnWave()
	{
		if (!_Pay(PlayerGlobals.Instance.GetWaveCost()))
		{
			return;
		}
		_waveReady = Time.time + Mathf.Max(1f, WAVE_COOLDOWN - PlayerGlobals.Instance.GetWaveActionRateDecrease());
		Close();
		_popupWave.SetBackCallback(GuiGlobals.Instance.StartCustomerWave);
		_popupWave.Open();
		GuiGlobals.Instance.AddToStack(_popupWave);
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
